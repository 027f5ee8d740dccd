/*
 * Delegate signatures for battlefield chip events, each handing handlers the chip models involved
 * in one kind of change.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Prividex.Code.Abstractions.Battle
{
    /// <summary>
    /// Both chip models are passed, so a handler can act on either end of the swap.
    /// </summary>
    public delegate void SwapChips(IChipModel fromChipModel, IChipModel toChipModel);

    public delegate void FailSwapChips(IChipModel fromChipModel, IChipModel toChipModel);

    public delegate void CollectChipsHorizontally(List<IChipModel> collectedChipsModels);

    public delegate void CollectChipsVertically(List<IChipModel> collectedChipsModels);

    public delegate void ChipsExplosion(List<IChipModel> explodedChipsModels);

    public delegate void ChipsCustomCollection(List<IChipModel> collectedChipsModels);

    /// <summary>
    /// Keys are the falling chip models and values the cells they end in, so one call covers a
    /// whole fall.
    /// </summary>
    public delegate void ChipsFall(Dictionary<IChipModel, Vector3Int> finalChipsPositions);

    public delegate void ChipsChange(List<IChipModel> changedChipModels);

    public delegate void ChipsRegenerate(List<IChipModel> regeneratedChipModels);

    public delegate void ChipsLevelUp(List<IChipModel> levelledUpChipModels);
}
