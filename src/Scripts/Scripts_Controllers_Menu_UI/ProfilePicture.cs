/*
 * One selectable icon in a profile picture picker. SetIcon stores the path and the selection
 * command and loads the sprite. A click fires that command with this item, and Select updates the
 * check mark, so SetIcon must run before any click.
 */
using UnityEngine;
using UnityEngine.UI;

public class ProfilePicture : MonoBehaviour
{
    public string Path { get; private set; }
    public Command<ProfilePicture> ProfilePictureSelected { get; private set; }
    public bool Selected { get; private set; }

    [SerializeField] private Image Icon;
    [SerializeField] private Image Check;

    public void SetIcon(string iconPath, Command<ProfilePicture> profilePictureSelected)
    {
        Path = iconPath;
        ResourceCache.LoadSpriteIntoImage(Path, Icon);
        ProfilePictureSelected = profilePictureSelected;

        Refresh();
    }

    public void OnClick()
    {
        ProfilePictureSelected.Fire(this);
    }

    internal void Select(bool selected)
    {
        Selected = selected;
        Refresh();
    }

    private void Refresh()
    {
        Check.enabled = this.Selected;
    }
}
