/// <summary>
/// Something that answers the back button (registered with BackButtonController).
/// </summary>
public interface IBackButtonHandler
{
	/// <summary>
	/// Returns true when the back press was handled (no other handler gets it).
	/// </summary>
	bool OnBackButton();
}
