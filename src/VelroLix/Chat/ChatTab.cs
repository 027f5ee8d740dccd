/*
 * Serializable data for one chat tab: button, active flag, index and channel.
 */
using System;
using UnityEngine;
namespace VelroLix.Chat
{
    [Serializable]
    public class ChatTab
    {
        public GameObject Button;
        public bool IsActive;
        public int ButtonIndex;
        public ChatChannel Channel;
    }
}
