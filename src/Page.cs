/// <summary>
/// The menu page that is open; None while the run is on.
/// </summary>
public enum Page
{
	None,
	End,
}
