/*
 * Base for components that receive an AuctionInstanceModel; subclasses decide what SetAuctionModel
 * does.
 */
using UnityEngine;

namespace Prividex.Code.Modules.UI.AuctionHouse
{
    internal abstract class AuctionModelAbstractReceiver : MonoBehaviour
    {
        internal abstract void SetAuctionModel(AuctionInstanceModel model);
    }
}
