/// <summary>
/// A scene object that PanelController starts when the scene awakes, inactive ones too, lowest
/// Priority first.
/// </summary>
public interface IManageStart
{
    void ManageStart();
    int Priority();
}
