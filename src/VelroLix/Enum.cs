/*
 * Adds nothing to StringValue and, unlike it, has no asset menu entry.
 */
namespace VelroLix
{
    using System;
    using UnityEngine;

    [Serializable]
    public class Enum : StringValue
    {
    }
}
