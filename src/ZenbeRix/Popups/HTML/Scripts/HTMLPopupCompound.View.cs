/*
 * Fills the popup from Data and Type: the title texts, the decor groups, the HTML content, at most
 * one image and one button per entry.
 */
using ZenbeRix.Common.Scripts.HTMLGameObjectBuilder;

namespace ZenbeRix.Popups.HTML.Scripts
{
    /// <summary>
    /// The popup's view: its title and decor, the message's HTML, the image (a medal's, else an avatar), the buttons.
    /// </summary>
    public partial class HTMLPopupCompound
    {
        private void UpdateView()
        {
            title.text = Data.Title;
            decorTitle.text = Data.Title;
            // Any type other than Unset shows the decor title; LevelUp and Award each add their
            // own decor.
            decorTitleGroup.SetActive(Type != HTMLPopupType.Unset);
            levelDecor.gameObject.SetActive(Type == HTMLPopupType.LevelUp);
            awardDecor.gameObject.SetActive(Type == HTMLPopupType.Award);

            htmlContent = htmlGameObject;
            Convergence.Ask<IHTMLGameObjectBuilder>().Instantiate(Data.Text ?? "", htmlContent);

            avatarGroup.SetActive(false);
            // A medal list with entries shows the medal group and loads UrlImg as a medal;
            // otherwise a non-empty UrlImg loads as an avatar.
            medalGroup.SetActive(Data.Medals is { Length: > 0 });
            if (Data.Medals is { Length: > 0 })
                LoadMedalTexture(Data.UrlImg);
            else if (!string.IsNullOrEmpty(Data.UrlImg))
                LoadAvatarTexture(Data.UrlImg);

            // Null Buttons gives no buttons; each instance is kept in buttonsList.
            foreach (var button in Data.Buttons ?? new VelroLix.Chat.Button[0])
            {
                var buttonInstance = Instantiate(buttonItem, buttonsGroup.transform);
                buttonInstance.GetComponent<HTMLPopupButtonCompound>().Set(button, OnButtonClick);
                buttonsList.Add(buttonInstance);
            }
        }
    }
}
