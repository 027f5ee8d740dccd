/*
 * Shows a delayed hover hint for a world-map location icon. Show clears any old content and starts
 * a coroutine that waits, picks a localized category title from the icon kind, creates one part
 * per XML entry, and places the panel near the pointer. Start, Show and Hide all go through Clear.
 * Clear stops every coroutine on this component and destroys the parts, so a newer Show cancels
 * one still pending. Map moves hide the hint, scale changes reposition it, and icon drags refresh
 * its title.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using com.rensavik.Unity.Converged;
using Prividex.Code.Abstractions.TexturesFactory;
using Prividex.Code.Common;
using Prividex.Code.Common.Interfaces;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Prividex.Code.Modules.UI.WorldMap {
    internal class WorldMapLocationObjectIconHint : ConvergedMonoBehaviour, IWorldMapMoveResponder, IWorldMapIconCheatDragResponder {
        [SerializeField]
        private GameObject contentRoot;

        [SerializeField]
        private RectTransform rectTransform;

        [SerializeField]
        private TextMeshProUGUI title;

        [SerializeField]
        private WorldMapLocationObjectIconHintPart hintPartPrefab;

        [SerializeField]
        private GameObject hintPartsContainer;

        private Camera cam;

        private RectTransform parentContainer;

        private ITexturesFactory texturesFactory;

        private List<WorldMapLocationObjectIconHintPart> hintParts;

        private WaitForSeconds delay;

        private string localizedTitle;

        private WorldMapLocationObjectIcon locationObjectIcon;

        /// <summary>
        /// Only the delayed routine sets this, once it has finished, and Hide resets it. It decides
        /// whether an icon drag refreshes the title.
        /// </summary>
        private bool isShown;

        /// <summary>
        /// Set in OnDestroy so that later responder calls into Clear skip work on destroyed
        /// objects.
        /// </summary>
        private bool isDestroyed;

        private void Start() {
            this.delay = new WaitForSeconds(0.25f);
            this.cam = this.Convergence.Ask<IMainCameraGetter>().GetMainCamera();
            this.parentContainer = this.rectTransform.parent.GetComponent<RectTransform>();
            this.texturesFactory = this.Convergence.Ask<ITexturesFactory>();
            // The list must exist before Hide runs, because Hide calls Clear, which walks and
            // clears it.
            this.hintParts = new List<WorldMapLocationObjectIconHintPart>();
            this.Hide();
        }

        internal void Show(WorldMapLocationObjectIcon locationObjectIcon) {
            this.locationObjectIcon = locationObjectIcon;
            var hintPartsDatas = locationObjectIcon.WhatsHereDatas;
            var icon               = locationObjectIcon.Icon;
            // Stops any earlier Show routine or FollowMouse loop before the new routine starts.
            this.Clear();

            IEnumerator Routine() {
                yield return this.delay;

                this.contentRoot.SetActive(true);
                string titleKey;
                switch (icon) {
                    case WorldMapLocationObjectIcon.Icons.Monster:
                    case WorldMapLocationObjectIcon.Icons.Boss:
                        titleKey = "bots";
                        break;
                    case WorldMapLocationObjectIcon.Icons.Auction:
                    case WorldMapLocationObjectIcon.Icons.Building:
                    case WorldMapLocationObjectIcon.Icons.Respawn:
                    case WorldMapLocationObjectIcon.Icons.Tower:
                        titleKey = "buildings";
                        break;
                    case WorldMapLocationObjectIcon.Icons.Character:
                        titleKey = "npcs";
                        break;
                    case WorldMapLocationObjectIcon.Icons.Portal:
                    case WorldMapLocationObjectIcon.Icons.Arrow:
                    case WorldMapLocationObjectIcon.Icons.TransitionUp:
                    case WorldMapLocationObjectIcon.Icons.TransitionDown:
                        titleKey = "portals";
                        break;
                    case WorldMapLocationObjectIcon.Icons.Player:
                    case WorldMapLocationObjectIcon.Icons.Resource:
                    case WorldMapLocationObjectIcon.Icons.MagnifyingGlass:
                        titleKey = "unsupported";
                        break;
                    default:
                        // Icon kinds not listed above throw here, inside the coroutine, only after
                        // the delay has passed.
                        throw new ArgumentOutOfRangeException(nameof(icon), icon, null);
                }

                this.localizedTitle = this.Convergence.Ask<IRawLocalizationDataProvider>().GetLocalizedString($"WorldMap.WorldMapHint_{titleKey}");
                this.UpdateTitle();

                foreach (var hintPartData in hintPartsDatas) {
                    var hintPartInstance = Instantiate(this.hintPartPrefab, this.hintPartsContainer.transform);
                    hintPartInstance.Run(hintPartData, this.texturesFactory, this.Convergence.Ask<IWorldMapPathsProvider>().LocationIconHintImagesUrl);

                    if (hintPartData.Name == "portal") {
                        // foreach gives each pass its own hintPartData, so each handler reports
                        // its own portal entry. Only parts named portal get a handler.
                        hintPartInstance.OnTrigger += () => this.Convergence.Ask<IWorldmapPortalTriggerHandler>().HandlePortalTriggerHandler(hintPartData);
                    }

                    this.hintParts.Add(hintPartInstance);
                }

                // Rebuilds now so Position reads a size that includes the new parts, not the
                // previous layout.
                LayoutRebuilder.ForceRebuildLayoutImmediate(this.rectTransform);

                // Touch mode places the hint once at the last pointer position. Otherwise
                // FollowMouse repositions it every frame until Clear stops it.
                if (ApplicationConfig.IsTouchMode) {
                    this.Position();
                } else {
                    this.StartCoroutine(this.FollowMouse());
                }

                this.isShown = true;
            }

            this.StartCoroutine(Routine());
        }

        private void UpdateTitle() {
            var isCheatMode = this.Convergence.Ask<WorldMapCheats>().IsCheatMode;
            // In cheat mode the icon's position is appended after a space, so dragging the icon
            // changes the title.
            this.title.text = this.localizedTitle + (isCheatMode ? $" {this.locationObjectIcon.GetPosition()}" : "");
        }

        internal void Hide() {
            this.Clear();
            this.isShown = false;
        }

        private void Clear() {
            if (this.isDestroyed) {
                return;
            }

            this.StopAllCoroutines();
            this.hintParts.ForEach(part => Destroy(part.gameObject));
            this.hintParts.Clear();
            this.contentRoot.SetActive(false);
        }

        private IEnumerator FollowMouse() {
            while (true) {
                this.Position();
                yield return null;
            }
        }

        /// <summary>
        /// Anchors the hint at the pointer, treating it as reaching width to the left and height
        /// upward in screen pixels (rect size times lossy scale), then shifts it back inside the
        /// screen. Example: pointer (100, 1000), size 300x200, scale 1 and screen height 1080 give
        /// bounds (-200, 120), so the point moves to (300, 880).
        /// </summary>
        private void Position() {
            var       canvasScale  = this.rectTransform.lossyScale;
            var       mousePosition = Input.mousePosition;
            var       rectSize      = this.rectTransform.rect;
            var       rectPosition  = new Vector3(mousePosition.x, mousePosition.y);
            var       bounds        = new Vector2Int((int) (rectPosition.x - rectSize.width * canvasScale.x), (int) (rectPosition.y + rectSize.height * canvasScale.y - Screen.height));

            if (bounds.x < 0) {
                rectPosition.x -= bounds.x;
            }

            if (bounds.y > 0) {
                rectPosition.y -= bounds.y;
            }

            // Converts the shifted screen point into the parent container's local space, using the
            // main camera.
            RectTransformUtility.ScreenPointToLocalPointInRectangle(this.parentContainer, rectPosition, this.cam, out var localRectPoint);
            this.rectTransform.localPosition = new Vector3(localRectPoint.x, localRectPoint.y, 0);
        }

        public void RespondToWorldMapMove() {
            this.Hide();
        }

        /// <summary>
        /// Repositions at the current pointer even when no hint is shown, since Position has no
        /// shown check.
        /// </summary>
        public void RespondToScaleChange() {
            this.Position();
        }

        public void RespondToWorldMapIconCheatDrag() {
            if (this.isShown) {
                this.UpdateTitle();
            }
        }

        protected override void OnDestroy() {
            base.OnDestroy();
            this.isDestroyed = true;
        }
    }
}
