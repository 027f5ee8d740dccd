/*
 * An empty component with no fields or behaviour of its own.
 */
using UnityEngine;

namespace ZenbeRix.Pet.Scripts
{
    public class PetFoodCompound : MonoBehaviour
    {
    }
}
