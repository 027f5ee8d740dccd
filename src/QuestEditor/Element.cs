/*
 * Serializable pairing of an element type with the scene object that shows it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;


namespace QuestEditor {
    [Serializable]
    public class Element {
        public ElementType Type;
        public GameObject GameObject;
    }
}
