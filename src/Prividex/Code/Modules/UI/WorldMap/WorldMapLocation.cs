/*
 * Represents one map location tile built from two XML elements, loading its background texture on
 * demand and spawning object and player icons into a shared container. Setup must run first: it
 * stores the data, texture factory and container and derives the background URL. Show and Hide
 * then fetch or release the texture through the factory, while ShowIcons and ShowPlayer create
 * icons positioned as offsets from this tile's local position. ResetByPool clears this state so a
 * pooled instance can be set up again.
 */
using Prividex.Code.Abstractions.TexturesFactory;
using com.rensavik.Unity.Convergence.Abstractions;
using com.rensavik.Unity.Pool.Abstractions;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Prividex.Code.Modules.UI.WorldMap
{
    internal class WorldMapLocation : MonoBehaviour, IPoolResettable
    {
        [SerializeField] private RectTransform rectTransform;
        [SerializeField] private RawImage image;
        [SerializeField] private Grid locationGrid;
        [SerializeField] private WorldMapLocationObjectIcon locationObjectIconPrefab;
        [SerializeField] private WorldMapLocationObjectIcon playerLocationObjectIconPrefab;

        internal string Id { get; private set; }
        internal string Name { get; private set; }
        internal RectTransform RectTransform { get; private set; }
        internal Rect Rect { get; private set; }
        internal string PositionY { get; private set; }
        internal string PositionX { get; private set; }

        private ITexturesFactory texturesFactory;
        private string backgroundUrl;
        private RectTransform iconsContainer;
        private XElement extensionData;
        private WorldMapLocationObjectsData locationObjectsData;
        private List<WorldMapLocationObjectIcon> locationObjectIcons;
        private bool isShown;
        private IConvergence convergence;
        /// <summary>
        /// Handle of the latest async texture request, kept so Hide and ResetByPool can abort a
        /// load that is still pending.
        /// </summary>
        private int textureHandlerId;

        internal void Setup(
            IConvergence convergence,
            XElement locationPrimaryData,
            XElement locationExtensionData,
            WorldMapLocationObjectsData locationObjectsData,
            string imagesPathUrl,
            ITexturesFactory texturesFactory,
            RectTransform iconsContainer)
        {
            this.convergence = convergence;
            this.iconsContainer = iconsContainer;
            this.locationObjectsData = locationObjectsData;
            // Id and coordinates come from the primary element, while the display name and the
            // icon lists come from the extension element.
            Id = locationPrimaryData.Attribute("id")?.Value;
            Name = locationExtensionData.Element("name")?.Value;
            PositionX = locationPrimaryData.Attribute("posX")?.Value;
            PositionY = locationPrimaryData.Attribute("posY")?.Value;
            extensionData = locationExtensionData;
            // The image stays invisible until HandleTextureReady turns it white.
            image.color = Color.clear;
            this.texturesFactory = texturesFactory;
            RectTransform = rectTransform;
            Rect = rectTransform.rect;
            locationObjectIcons = new List<WorldMapLocationObjectIcon>();

            string backgroundSourceValue = locationPrimaryData.Attribute("background")?.Value;
            // ".jpg" in the data is swapped for ".pvr", so "a.jpg" gives imagesPathUrl + "a.pvr".
            // With no background value, backgroundUrl stays null and Show requests nothing.
            backgroundSourceValue = backgroundSourceValue?.Replace(".jpg", ".pvr");
            if (!string.IsNullOrWhiteSpace(backgroundSourceValue))
            {
                backgroundUrl = imagesPathUrl + backgroundSourceValue;
                // Renames the GameObject after the background file.
                name = backgroundSourceValue;
            }
        }

        public void ResetByPool()
        {
            isShown = false;
            backgroundUrl = null;
            image.color = Color.clear;
            if (image.texture != null)
            {
                // A loaded texture is handed back to the factory before the reference is cleared.
                texturesFactory.ReturnTextureToFactory((Texture2D)image.texture);
                image.texture = null;
            }
            iconsContainer = null;
            locationObjectsData = null;
            extensionData = null;
            texturesFactory?.AbortGetTexture(textureHandlerId);
            texturesFactory = null;
            // Icons are parented to the shared container, not to this object, so they have to be
            // destroyed explicitly here.
            locationObjectIcons?.ForEach(icon => Destroy(icon.gameObject));
            locationObjectIcons = null;
        }

        internal void Show()
        {
            if (!isShown)
            {
                // A texture left over from an earlier show is returned before a new request is
                // made.
                if (image.texture != null)
                {
                    texturesFactory.ReturnTextureToFactory((Texture2D)image.texture);
                    image.texture = null;
                }
                if (backgroundUrl != null)
                {
                    // Each request overwrites the stored handle, so only the latest request can be
                    // aborted.
                    textureHandlerId = texturesFactory.GetRemoteTextureAsync(backgroundUrl, HandleTextureReady);
                }
                isShown = true;
            }
        }

        private void HandleTextureReady(Texture2D texture)
        {
            image.texture = texture;
            image.color = Color.white;
        }

        internal void Hide()
        {
            if (isShown)
            {
                // Aborting first stops a pending load from assigning a texture after the hide.
                texturesFactory.AbortGetTexture(textureHandlerId);
                image.color = Color.clear;
                if (image.texture != null)
                {
                    texturesFactory.ReturnTextureToFactory((Texture2D)image.texture);
                    image.texture = null;
                }
                isShown = false;
            }
        }

        internal Vector3 GetLocalPositionOfCell(int cellNumber)
        {
            // Rows are 13 cells wide, so for example cell 27 maps to column 1, row 2.
            Vector3Int vec = new Vector3Int(
                cellNumber % 13,
                Mathf.FloorToInt(cellNumber / 13.0f),
                0);
            Vector3 cellPosition = locationGrid.GetCellCenterLocal(vec);
            // Grid local y grows with the row index. Negating it places later rows lower on the
            // map.
            cellPosition.y *= -1.0f;
            return cellPosition;
        }

        internal void ShowPlayer(int playerCellNumber)
        {
            // Uses the sprite-only Run overload, so the icon's origin stays zero. Its position is
            // this tile's offset plus the cell centre.
            WorldMapLocationObjectIcon playerObjectIcon = Instantiate(playerLocationObjectIconPrefab, iconsContainer, false);
            //WARN: Requires RectTransform to be a child of container with coordinate system originated at its center
            playerObjectIcon.transform.localPosition = transform.localPosition + GetLocalPositionOfCell(playerCellNumber);
            playerObjectIcon.Run(convergence, WorldMapLocationObjectIcon.Icons.Player);
            locationObjectIcons.Add(playerObjectIcon);
        }

        internal void ShowIcons()
        {
            // Each category reads its child elements from the extension data and resolves them
            // against the matching list in locationObjectsData.
            DoShow("buildings", WorldMapLocationObjectIcon.Icons.Building, locationObjectsData.BuildingDatas);
            DoShow("bots", WorldMapLocationObjectIcon.Icons.Monster, locationObjectsData.BotDatas);
            DoShow("npcs", WorldMapLocationObjectIcon.Icons.Character, locationObjectsData.NpcDatas);
            DoShow("portals", WorldMapLocationObjectIcon.Icons.Portal, locationObjectsData.PortalDatas);
        }

        private void DoShow(string elementsName, WorldMapLocationObjectIcon.Icons nominalIcon, List<XElement> locationObjectsDatas)
        {
            // One icon is created per child element with this name, such as each "bots" element.
            // If there are none, no icons are created.
            var objectDatas = extensionData.Elements(elementsName).ToList();
            if (objectDatas.Any())
            {
                foreach (var objectData in objectDatas)
                {
                    // The comma-split ids are compared unchanged with each data element's "id".
                    // For example, ids="3,7" attaches the elements whose id is "3" or "7", and a
                    // missing attribute attaches none.
                    string[] locationObjectsIds = objectData.Attribute("ids")?.Value.Split(',');

                    WorldMapLocationObjectIcon objectIcon = Instantiate(locationObjectIconPrefab, iconsContainer, false);
                    // Passing this tile's local position makes the icon's "pos" attribute relative
                    // to the tile.
                    objectIcon.Run(
                        convergence,
                        transform.localPosition,
                        objectData,
                        nominalIcon,
                        locationObjectsDatas.FindAll(element => locationObjectsIds?.Contains(element.Attribute("id")?.Value) == true));
                    locationObjectIcons.Add(objectIcon);
                }
            }
        }
    }
}
