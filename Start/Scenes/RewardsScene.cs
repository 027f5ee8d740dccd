using TMPro;
using UnityEngine;
using VelroLix;
using VelroLix.Rewards;
using VelroLix.Rewards.MedalHint;
using VelroLix.Rewards.MedalHint.Layout;

namespace Start.Scenes
{
    /// <summary>
    /// The mandatory "Rewards" scene: the medal hint (007's MedalHintController, the registry's IMedalHintController that the
    /// medals and 004's HTML popups show a medal in): its title, the description's paragraphs, the buyable caption and the
    /// time left of a medal bought by the hour.
    /// </summary>
    internal static class RewardsScene
    {
        /// <summary>The hint's object, the character info window's medal hint.</summary>
        internal static GameObject Hint { get; private set; }

        public static void Build()
        {
            var hint = Hint = new GameObject("MedalHint", typeof(RectTransform));
            hint.SetActive(false);
            var view = ViewBuilder.Add<MedalHintView>(hint.transform);
            var content = view.transform.Find("_content");
            content.SetParent(view.transform.Find("_viewGO"), false);
            ViewBuilder.Ui(content.gameObject);
            var paragraph = ViewBuilder.Prefab<RectTransform>("paragraph");
            ViewBuilder.Ui(new GameObject("text")).SetParent(paragraph, false);
            paragraph.Find("text").gameObject.AddComponent<TextMeshProUGUI>();
            ViewBuilder.Ui(ViewBuilder.Build<DescriptionAreaView>("description", content, ("_descriptionPrefab", paragraph.gameObject),
                ("_listItemPrefab", paragraph.gameObject)).gameObject);
            ViewBuilder.Ui(ViewBuilder.Build<BuyableCaptionView>("buyable", content).gameObject);
            ViewBuilder.Ui(ViewBuilder.Build<LifetimeView>("lifetime", content, ("convergenceScriptableObject", Boot.Registry)).gameObject);
            ViewBuilder.Add<MedalHintController>(hint.transform, ("convergenceScriptableObject", Boot.Registry), ("registerInConvergence", true), ("_view", view));
            hint.SetActive(true);
            view.transform.Find("_viewGO").gameObject.SetActive(false);
        }
    }
}
