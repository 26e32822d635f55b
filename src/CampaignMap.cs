/// <summary>
/// The campaign's settings that the maps read.
/// </summary>
public class CampaignMap {
	public enum GameMode { Normal, Skill, Hard, Challenge }

	public static GameMode gameMode = GameMode.Normal;
}
