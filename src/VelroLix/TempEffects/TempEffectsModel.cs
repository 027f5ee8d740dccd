/*
 * Wraps a deserialized temporary-effects root into a list of runtime items plus the icon path.
 */
#region

using System.Collections.Generic;
using System.Xml.Serialization;
using SolroNex.Extensions;
using System.Xml.Linq;
using com.rensavik.Unity.Convergence.Abstractions;
using Prividex.Code.Common.Constants;
using Prividex.Code.Common.EnumsAndConstants;
using Prividex.Code.AsyncWebRequester;
using Prividex.Code.PrividexLocalization;
using Prividex.Code.Prividex.Code.AsyncWebRequester;
using Prividex.Code.Unity.Code.Common.Interfaces;
using VelroLix.XmlModels.TempEffects;
using UniRx;
using UnityEngine;
using DocumentXmlHelper = SolroNex.Extensions.DocumentXmlHelper;

#endregion

namespace VelroLix.TempEffects
{
    public class TempEffectsModel
    {
        public List<Item> Items;
        public readonly string IconsPath;

        public TempEffectsModel(Root rawModel)
        {
            // When the root has no Item entries, Items stays null rather than becoming an empty
            // list, so readers must check for null.
            if (rawModel.Item != null)
            {
                Items = new();
                for (int i = 0; i < rawModel.Item.Count; i++)
                    Items.Add(new Item(rawModel.Item[i]));
            } else
                Items = null;

            IconsPath = rawModel.Iconspath;
        }
    }
}
