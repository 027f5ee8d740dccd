/*
 * Serializable data classes describe how each actor is displayed (visual offsets, pointer
 * position, shadow) and are grouped under a root list, while the interface returns one actor's
 * entry or the whole root, with a bot flag passed to both calls.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Prividex.Code.Modules.Locations.ActorsMetadataProvider.Abstractions
{
    [Serializable]
    public class LocationsActorsMetadataRoot
    {
        public List<ActorMetadata> Actors;
    }

    [Serializable]
    public class ActorMetadata
    {
        public int ArticuleId;
        public VisualOffsetsMetadata VisualOffsets;
        public bool UseCustomPointerPosition;
        public Vector2Int CustomPointerPosition;
        /// <summary>
        /// Defaults to true, so an instance that never sets this field keeps its shadow shown.
        /// </summary>
        public bool ShowShadow = true;
    }

    [Serializable]
    public class VisualOffsetsMetadata
    {
        public int[] CommonOffset;
        public List<SequenceMetadata> SequencesOffsets;
    }

    [Serializable]
    public class SequenceMetadata
    {
        public string SequenceName;
        public int[] Offset;
    }

    public interface ILocationsActorsMetadataProvider
    {
        ActorMetadata GetActorMetadata(int articuleId, bool isBot);
        LocationsActorsMetadataRoot GetActorsMetadataRoot(bool isBot);
    }
}
