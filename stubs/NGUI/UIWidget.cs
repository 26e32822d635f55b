// Stand-in for NGUI's widgets (UIWidget, UILabel, UISprite): they only hold what would be drawn.
using UnityEngine;

public class UIWidget : MonoBehaviour {
    public Color color = Color.white;
}

public class UILabel : UIWidget {
    public string text = "";
}

public class UISprite : UIWidget {
    public string spriteName = "";
    public bool invert;
    public float fillAmount = 1f;
}
