// The name popup's save button.
public class AEPopupSavePlayerNameButton : AE.Button
{
    protected override void OnClick()
    {
        base.OnClick();

        // Needs the name popup's self to be set, so the popup must exist in the scene.
        AEPopupSavePlayerName.self.SaveName();
    }
}
