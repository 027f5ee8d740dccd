/*
 * Map icon for a location object or the player. It picks a sprite from serialized mappings, places
 * itself from XML, and can be dragged in cheat mode. The player overload of Run only sets a
 * sprite, while the object overload also positions the icon relative to its tile and picks the
 * icon kind from the data. A pointer press toggles cheat dragging: it registers a per-frame update
 * that moves the icon by the mouse delta and notifies drag responders. The portal button asks the
 * portal handler to walk to the first portal entry.
 */
using com.rensavik.Unity.Convergence.Abstractions;
using com.rensavik.Unity.MyUpdate.Abstractions;
using Prividex.Code.Common;
using System.Collections.Generic;
using System.Xml.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Prividex.Code.Modules.UI.WorldMap
{
    internal class WorldMapLocationObjectIcon : MonoBehaviour, IPointerDownHandler
    {
        internal enum Icons
        {
            Player,
            Monster,
            Building,
            Character,
            Respawn,
            Arrow,
            Auction,
            Boss,
            MagnifyingGlass,
            Portal,
            Resource,
            Tower,
            TransitionUp,
            TransitionDown
        }

        [System.Serializable]
        private class IconHelper
        {
            [SerializeField] internal Icons icon;
            [SerializeField] internal Sprite sprite;
        }

        [System.Serializable]
        private class IconHelperString
        {
            [SerializeField] internal string iconName;
            [SerializeField] internal Icons icon;
        }

        /// <summary>
        /// Maps names from the data's "icon" attribute to kinds. iconToSprite then maps kinds to
        /// sprites.
        /// </summary>
        [SerializeField] private List<IconHelperString> iconNameToIcon;
        [SerializeField] private List<IconHelper> iconToSprite;
        [SerializeField] private Image image;
        [SerializeField] private Button portalGoButton;

        internal Icons Icon { get; private set; }
        internal List<XElement> WhatsHereDatas { get; private set; }

        private IConvergence convergence;
        private Vector3 originPosition;

        /// <summary>
        /// Offset from the tile origin. For player icons the origin is never set and stays zero, so
        /// this equals the local position.
        /// </summary>
        internal Vector3 GetPosition() => transform.localPosition - originPosition;

        private void Start()
        {
            // The portal button is clickable only in pointer mode and is disabled in touch mode.
            portalGoButton.interactable = !ApplicationConfig.IsTouchMode;
            portalGoButton.onClick.AddListener(Walk);
        }

        internal void Run(IConvergence convergence, Icons icon)
        {
            this.convergence = convergence;
            var iconHelper = iconToSprite.Find(helper => helper.icon == icon);
            // If the mapping or its sprite is missing, the prefab's sprite is left unchanged.
            if (iconHelper != null && iconHelper.sprite != null)
            {
                image.sprite = iconHelper.sprite;
                image.SetNativeSize();
            }
        }

        internal void Run(IConvergence convergence, Vector3 originPosition, XElement iconData, Icons nominalIcon, List<XElement> whatsHereDatas)
        {
            this.convergence = convergence;
            this.originPosition = originPosition;

            string[] vecCoords = iconData.Attribute("pos")?.Value.Split(',');
            if (vecCoords != null && vecCoords.Length == 2)
            {
                // "pos" holds "x,y" relative to the tile origin, with y pointing down, so "40,25"
                // puts the icon at origin + (40, -25). A non-integer part makes int.Parse throw. A
                // missing attribute, or one with other than two parts, leaves the prefab position.
                Vector3 iconPosition = originPosition + new Vector3(int.Parse(vecCoords[0]), -1 * int.Parse(vecCoords[1]));
                transform.localPosition = iconPosition;
            }

            WhatsHereDatas = whatsHereDatas;

            bool isBossIcon = iconData.Attribute("isBoss")?.Value == "1";
            string customIconName = iconData.Attribute("icon")?.Value;
            Icons? fromCustomIcon = null;
            if (customIconName != null)
            {
                fromCustomIcon = iconNameToIcon.Find(helper => helper.iconName == customIconName)?.icon;

                if (fromCustomIcon == null)
                {
                    Debug.LogError($"No icon mapped for name '{customIconName}', sorry.");
                }
            }
            // Precedence is boss flag, then mapped custom name, then the category default. An
            // unmapped name logs an error and falls back to nominalIcon.
            Icon = isBossIcon ? Icons.Boss : fromCustomIcon ?? nominalIcon;

            var iconHelper = iconToSprite.Find(helper => helper.icon == Icon);
            if (iconHelper != null && iconHelper.sprite != null)
            {
                image.sprite = iconHelper.sprite;
                image.SetNativeSize();
            }
        }

        private void Walk()
        {
            // No walk happens while the icon is being cheat-dragged.
            if (dragging)
            {
                return;
            }

            // Only the first element named "portal" among the resolved datas is used. If there is
            // none, nothing happens.
            XElement walkToData = WhatsHereDatas?.Find(element => element.Name == "portal");
            if (walkToData != null)
            {
                convergence.Ask<IWorldmapPortalTriggerHandler>().HandlePortalTriggerHandler(walkToData);
            }
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            // Each press toggles the drag. A press while dragging drops the icon, unregisters the
            // update and notifies end responders. Otherwise a press starts a drag only when cheat
            // mode is on.
            if (dragging)
            {
                dragging = false;
                convergence.Ask<IMyUpdateRegistry>().UnregisterUpdateFunction(MyUpdateForCheatDragging);
                convergence.AskAll<IWorldMapIconCheatDragEndResponder>().ForEach(responder => responder.RespondToWorldMapIconCheatDragEnd());
            }
            else if (convergence.Ask<WorldMapCheats>().IsCheatMode)
            {
                dragging = true;
                convergence.AskAll<IWorldMapIconCheatDragBeginResponder>().ForEach(responder => responder.RespondToWorldMapIconCheatDragBegin());
                // The start position is recorded before the update is registered, so the first
                // delta measures movement since the press.
                lastDragPosition = Input.mousePosition;
                convergence.Ask<IMyUpdateRegistry>().RegisterUpdateFunction(MyUpdateForCheatDragging);
            }
        }

        private bool dragging;
        private Vector3 lastDragPosition;

        private void MyUpdateForCheatDragging()
        {
            Vector3 currentDragPosition = Input.mousePosition;
            Vector3 delta = currentDragPosition - lastDragPosition;
            lastDragPosition = currentDragPosition;
            // The screen-space mouse delta is added directly to the local position, and drag
            // responders are notified every frame, even when the delta is zero.
            transform.localPosition += delta;
            convergence.AskAll<IWorldMapIconCheatDragResponder>().ForEach(responder => responder.RespondToWorldMapIconCheatDrag());
        }
    }
}
