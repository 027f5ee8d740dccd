/*
 * Defines a location settings asset that builds an object-types URL from a host value, plus static
 * hex-grid dimensions and a conversion from location-local hexagon coordinates to global ones. The
 * URL getter reads the host each time it is called, so it reflects the current value.
 */
using UnityEngine;

namespace VelroLix
{
    [CreateAssetMenu(fileName = "CommonLocationVars", menuName = "TMagic/Common/Settings/LocationSettings")]
    public class CommonLocationVars : EditorBuildSimulatedScriptableObject
    {
        [SerializeField] private StringValue _host;
        public string objecttypesXmlUrl 
        {
            get
            {
                var host = _host.Value;
                // The path and query are appended percent-encoded and directly after the host,
                // with no separator added.
                string objecttypesXmlUrl = host + "%2Fxml%2Flocationxml.php%3Ft%3Dlocationdata%26v%3D6745";
                return objecttypesXmlUrl;
            }
        }

        public string LocationDataPath => "%2Ffiles%2Flocations%2F";
    }

    public static class GlobalMapSettings
    {
        public const int HexagonsPerLocationX = 13;
        public const int HexagonsPerLocationY = 10;

        public const float LocationHexagonWidth = 60;
        public const float LocationHexagonHeight = 44;
        
        public const float GravityHexagonWidth = 60;
        public const float GravityHexagonHeight = 67.90369f;

        /// <summary>
        /// Equals HexagonsPerLocationX times LocationHexagonWidth (13 × 60).
        /// </summary>
        public const int LocationWidth = 780;
        public const int LocationHeight = 330;

        public const float GravityLocationHeight = 606.8474f;
        /// <summary>
        /// X runs straight across locations, while Y is flipped inside each location; loc (1,2)
        /// with hex (3,0) gives (16, 29), and hex (3,9) gives (16, 20).
        /// </summary>
        public static Vector2Int GetHexagonsGlobalPosition(Vector2Int locCoords, Vector2Int hexCoords)
        {
            return new Vector2Int(
                HexagonsPerLocationX*locCoords.x+hexCoords.x,
                HexagonsPerLocationY*locCoords.y+HexagonsPerLocationY-hexCoords.y-1);
        }

    }
}
