// Stand-in for NGUI's UITable: Reposition stacks the active children top to bottom, ordered by name.
using System.Collections.Generic;
using UnityEngine;

public class UITable : MonoBehaviour {
    const float rowHeight = 30f;

    public void Reposition() {
        List<Transform> rows = new List<Transform>();
        foreach (Transform child in transform) {
            if (child.gameObject.activeSelf) rows.Add(child);
        }
        rows.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
        for (int i = 0; i < rows.Count; i++) {
            Vector3 p = rows[i].localPosition;
            rows[i].localPosition = new Vector3(p.x, -i * rowHeight, p.z);
        }
    }
}
