/*
 * Marker that a task run by MainThreadTasksQueuer can yield to wait a frame without the value
 * reaching its callback; NextFrame creates a new instance on every read.
 */
using System;
using UnityEngine;

namespace VelroLix
{
    public class WaitTill
    {
        public WaitTillType Type;

        public WaitTill(WaitTillType type)
        {
            Type = type;
        }

        public static WaitTill NextFrame => new WaitTill(WaitTillType.NextFrame);
    }
}
