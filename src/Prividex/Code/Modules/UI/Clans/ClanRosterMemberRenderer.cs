/*
 * Renders one roster row for a clan member from its XML element. It shows the nickname and level
 * through a localized template, loads the avatar from the statics host, and shows an online or
 * offline marker. Each button's visibility depends on whether the viewer owns the clan and whether
 * the row is their own. Button clicks are re-raised as events for the roster to handle. On
 * destroy, any pending avatar request is aborted and a received texture is returned to the
 * textures factory.
 */
using System;
using com.rensavik.Unity.Convergence.Abstractions;
using Prividex.Code.Abstractions.TexturesFactory;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Modules.Localization.LocalizationService.Abstractions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using System.Xml.Linq;
using System.Xml.XPath;

namespace Prividex.Code.Modules.UI.Clans
{
  internal class ClanRosterMemberRenderer : MonoBehaviour
  {
    [SerializeField] private AbstractConvergence convergence;
    
    [SerializeField] private GameObject onlineIndicator;
    [SerializeField] private GameObject offlineIndicator;
    [SerializeField] private TextMeshProUGUI nicknameField;
    [SerializeField] private GameObject changeGradeButtonRoot;
    [SerializeField] private GameObject kickButtonRoot;
    [SerializeField] private GameObject quitButtonRoot;
    [SerializeField] private Button changeGradeButton;
    [SerializeField] private Button kickButton;
    [SerializeField] private Button quitButton;
    [SerializeField] private Button nickButton;
    [SerializeField] private RawImage avatarImage;

    private ITexturesFactory texturesFactory;
    private string nicknameFormat;
    /// <summary>
    /// Id returned by the textures factory for the avatar request, kept so OnDestroy can abort it.
    /// </summary>
    private int avatarTextureRequestId;

    internal event Action OnChangeGradeButtonTrigger;
    internal event Action OnKickButtonTrigger;
    internal event Action OnQuitButtonTrigger;
    internal event Action OnNickButtonTrigger;

    internal string GradeId { get; private set; }
    internal string Nickname { get; private set; }

    /// <summary>
    /// Uses Unity's overloaded bool test, so a destroyed renderer reports false instead of
    /// throwing. Only the object's own active flag counts, not its parents'.
    /// </summary>
    public bool IsActive => this && gameObject && gameObject.activeSelf;

    internal void Run(XElement data,
                      bool isClanOwner,
                      bool isMe)
    {
      GradeId = data?.Attribute("grade")?.Value;
      Nickname = data?.Attribute("nick")?.Value;
      // The template is taken from the field's original text on the first Run and cached. Later
      // Runs would otherwise read text whose placeholders are already replaced.
      if (nicknameFormat == null)
      {
        nicknameFormat = convergence.Ask<ILocalizationService>().LocalizeText(nicknameField.text);
      }
      nicknameField.text = nicknameFormat.Replace("%NICK%", Nickname)
                                         .Replace("%LEVEL%", data?.Attribute("level")?.Value);
      texturesFactory = convergence.Ask<ITexturesFactory>();
      // The avatar attribute is appended to the statics host URL; HandleTextureReady shows the
      // texture once it arrives.
      avatarTextureRequestId = texturesFactory.GetRemoteTextureAsync(convergence.Ask<IStaticsHostUrlProvider>().GetStaticsHostUrl() + data?.Attribute("avatar")?.Value,
                                                                     HandleTextureReady);
      // Only the exact string "1" counts as online; a missing attribute shows offline.
      var isOnline = data?.Attribute("online")?.Value == "1";
      onlineIndicator.SetActive(isOnline);
      offlineIndicator.SetActive(!isOnline);
      // Example: a clan owner viewing another member sees change grade and kick but not quit. A
      // non-owner sees only quit, and only on their own row.
      changeGradeButtonRoot.SetActive(isClanOwner && !isMe);
      kickButtonRoot.SetActive(isClanOwner && !isMe);
      quitButtonRoot.SetActive(!isClanOwner & isMe);
      changeGradeButton.onClick.AddListener(() =>
      {
        OnChangeGradeButtonTrigger?.Invoke();
      });
      kickButton.onClick.AddListener(() =>
      {
        OnKickButtonTrigger?.Invoke();
      });
      quitButton.onClick.AddListener(() =>
      {
        OnQuitButtonTrigger?.Invoke();
      });
      nickButton.onClick.AddListener(() =>
      {
        OnNickButtonTrigger?.Invoke();
      });
    }

    private void HandleTextureReady(Texture2D texture2D)
    {
      avatarImage.texture = texture2D;
      avatarImage.enabled = true;
    }

    internal void SetActive(bool value)
    {
      gameObject.SetActive(value);
    }

    /// <summary>
    /// Aborts a request that may still be pending and returns the shown texture. Both use the
    /// null-conditional call, so a renderer that never ran does nothing here.
    /// </summary>
    protected void OnDestroy()
    {
      texturesFactory?.AbortGetTexture(avatarTextureRequestId);
      if (avatarImage != null &&
          avatarImage.texture != null)
      {
        texturesFactory?.ReturnTextureToFactory((Texture2D)avatarImage.texture);
      }
    }
  }
}
