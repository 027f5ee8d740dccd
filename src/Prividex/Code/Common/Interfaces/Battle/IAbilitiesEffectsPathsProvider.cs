/*
 * Supplies the three paths that ability-effects code needs: the descriptor file, its save script,
 * and the videos.
 */
using System.Xml.Serialization;

using UnityEngine;

namespace Prividex.Code.Common.Interfaces.Battle
{
    public interface IAbilitiesEffectsPathsProvider
    {
        string GetPathToAbilitiesEffectsDescriptorFile();
        string GetPathToAbilitiesEffectsDescriptorSaveScript();
        string GetPathToAbilitiesEffectsVideos();
    }
}
