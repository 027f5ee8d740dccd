using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.Tilemaps;
using UnityEngine.UI;
using NCR = Prividex.Code.Common.Runtime;
using NCMLC = Prividex.Code.Modules.Locations.Cells;
using NCMLG = Prividex.Code.Modules.Locations.Grids;
using NCMTDC = Prividex.Code.Modules.Textures.Directions.Common;

namespace Prividex.Code.Modules.Locations.Interactions
{
}
