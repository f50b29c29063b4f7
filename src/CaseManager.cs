/// <summary>
/// Keeps the case the player chose to play; until one is chosen it is the user's open case.
/// </summary>
public class CaseManager
{
    private CMS.Case _currentCase;

    /// <summary>
    /// Set once the case select screen has been shown this session; later visits skip its intro animations.
    /// </summary>
    public bool CaseSelectShownOnce { get; set; }

    public CMS.Case GetCurrentCase()
    {
        return _currentCase ?? MainController.Instance.User.GetCurrentOpenCase();
    }

    public void SetCurrentCase(CMS.Case caseDef)
    {
        _currentCase = caseDef;
    }
}
