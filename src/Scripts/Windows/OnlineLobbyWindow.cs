/// <summary>
/// Online lobby window with no behaviour beyond BaseWindow.
/// </summary>
public class OnlineLobbyWindow : BaseWindow
{
}
