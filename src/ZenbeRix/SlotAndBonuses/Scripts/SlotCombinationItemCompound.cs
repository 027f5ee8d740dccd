/*
 * Shows one slot combination as chip images plus a single prize: a jackpot, a money amount or a
 * pooled item. Start resolves the services, and each assignment to Data redraws the view. Data may
 * be set before Start, so UpdateView does nothing until the services exist, and Start then redraws
 * once. Chip textures load asynchronously from the statics host. The pooled prize item goes back
 * to the factory when it is replaced or when the object is destroyed.
 */
using System;
using System.Collections.Generic;
using com.rensavik.Unity.Converged;
using Prividex.Code.Abstractions.TexturesFactory;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Common.Abstractions.UI.Hints;
using Prividex.Code.Common.Abstractions.UI.ItemWorks;
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;
using UnityEngine;
using UnityEngine.UI;

using TMPro;

using ZenbeRix.Common.Scripts;
using ZenbeRix.MoneyItem.Scripts;

namespace ZenbeRix.SlotAndBonuses.Scripts;

public class SlotCombinationItemCompound : ConvergedMonoBehaviour
{
    [SerializeField] 
    private GameObject prizeGroup;
    
    [SerializeField]
    private GameObject jackpotGroup;

    [SerializeField]
    private GameObject moneyItem;

    [SerializeField]
    private List<Image> chips = new List<Image>();
    
    [SerializeField]
    private TextMeshProUGUI jackpotLabel;

    private IRawLocalizationDataProvider localizations;
    private IMainHostNameProvider mainProvider;
    private IStaticsHostUrlProvider _staticsProvider;
    private ITexturesFactory texturesFactory;
    private IItemsFactory itemsFactory;

    /// <summary>
    /// Stops UpdateView from using services that Start has not resolved yet.
    /// </summary>
    private bool isProviderInited = false;
    
    private SlotsAndBonusesXmlStructures.Combo data;

    private IItem item;

    public SlotsAndBonusesXmlStructures.Combo Data
    {
        get => data;
        set
        {
            data = value;
            UpdateView();
        }
    }
    
    private void Start()
    {
        mainProvider = Convergence.Ask<IMainHostNameProvider>();
        _staticsProvider = Convergence.Ask<IStaticsHostUrlProvider>();
        texturesFactory = Convergence.Ask<ITexturesFactory>();
        localizations = Convergence.Ask<IRawLocalizationDataProvider>();
        itemsFactory = Convergence.Ask<IItemsFactory>();

        isProviderInited = true;
        
        // Redraws a Data value that was assigned before Start, because the guard skipped that
        // draw.
        if(Data != null)
            UpdateView();
    }

    private void UpdateView()
    {
        if(!isProviderInited)
            return;
        
        // Indexes the serialized chips list by the combo's chip index, so that list needs at least
        // as many images as the combo has chips.
        for (int i = 0; i < data.Chip.Count; i++)
        {
            LoadTextureData(chips[i], data.Chip[i].Pic);
        }

        // Only the first non-null prize kind is shown, checked in the order jackpot, money, art.
        if (data.Prize.Jackpot != null)
        {
            jackpotLabel.text = localizations.GetLocalizedString("Slots.jackpot").ToUpper();
            
            jackpotGroup.SetActive(true);
            // The count is divided as a double, so 12345 appears as 123.45 in the hint text.
            jackpotGroup.GetComponent<ISimpleHintInvoker>().GetModel().Text = localizations.GetLocalizedString("Slots.jackpot") + ": " + (((double)data.Prize.Jackpot.Count) / 100).ToString();
        }
        else if (data.Prize.Money != null)
        {
            // Gold counts are divided by 100 and money counts by 10000 before they are shown.
            if (data.Prize.Money.MoneyReal != null)
                moneyItem.GetComponent<MoneyItemCompound>().Set(MoneyType.Gold, (data.Prize.Money.MoneyReal.Count / 100).ToString());
            else if (data.Prize.Money.Money != null)
                moneyItem.GetComponent<MoneyItemCompound>().Set(MoneyType.Money, (data.Prize.Money.Money.Count / 10000).ToString());
            
            moneyItem.SetActive(true);
        }
        else if (data.Prize.Art != null)
        {
            // Returns the previous item first, so repeated Data assignments keep at most one
            // pooled item.
            if(item != null)
                itemsFactory.ReturnItemToPool(item);
            item = itemsFactory.ProduceRegularItemFromPool(data.Prize.Art.Item[0], prizeGroup.transform);
        }
    }
    
    private void LoadTextureData(Image img, string path)
    {
        // The callback runs later, and the null check skips an image that has been destroyed since
        // the request. The sprite is centred, at one pixel per unit.
        texturesFactory.GetRemoteTextureAsync(_staticsProvider.GetStaticsHostUrl() + path, delegate(Texture2D texture)
        {
            if(img != null)
            {
                img.sprite = Sprite.Create(texture, new Rect(0f, 0f, (float)texture.width, (float)texture.height), new Vector2(0.5f, 0.5f), 1f);

                img.gameObject.SetActive(true);
            }
        });
    }

    protected override void OnDestroy()
    {
        // Releases a pooled prize item that is still held, so it can be reused.
        if(item != null)
            itemsFactory.ReturnItemToPool(item);
        
        base.OnDestroy();
    }
}
