/// <summary>
/// The in-level tutorial panel: its tutorial circles report clicks here, counted as the pre-level
/// panel counts them.
/// </summary>
public class TutorialPanelManager : PreLevelTutorialPanelManager {
}
