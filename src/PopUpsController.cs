/// <summary>
/// The map's pop-up controller.
/// </summary>
public class PopUpsController : PopUpsControllerBase {
}
