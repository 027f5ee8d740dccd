/*
 * Holds an Id and a Count, each parsed with ToInt32 from the matching field of the XML-model Art.
 */
using SolroNex;
using VelroLix.XmlModels.Promo;
namespace VelroLix.Promo
{
    public struct Art
    {
        public readonly int Id;
        public readonly int Count;
        
        public Art(VelroLix.XmlModels.Promo.Art art)
        {
            Id = art.Id.ToInt32();
            Count = art.Count.ToInt32();
        }
    }
}
