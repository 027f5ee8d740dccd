using UnityEngine;

namespace ZenbeRix.Common.Scripts
{
    /// <summary>
    /// Exposes one item object and its count label for a money group.
    /// </summary>
    public class CustomArticuleMoneyGroup : MonoBehaviour
    {
        [SerializeField] private GameObject _item;
        [SerializeField] private TMPro.TextMeshProUGUI _count;

        public GameObject Item => _item;
        public string CountValue { get { return _count.text; } set { _count.text = value; } }
    }
}
