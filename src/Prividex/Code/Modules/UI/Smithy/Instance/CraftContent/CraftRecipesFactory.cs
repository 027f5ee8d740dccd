/*
 * Hands out and takes back recipe row GameObjects through the shared pool from the convergence
 * registry. Awake registers the large and compact prefabs under private enum keys and skips any
 * key already registered, so the prefab from the first registration is the one used. Produce
 * methods take an instance placed under the given parent. DisposeOfRecipe returns an instance to
 * the pool and throws on null.
 */
using System;
using com.rensavik.Unity.Converged;
using com.rensavik.Unity.Pool.Abstractions;
using Prividex.Code.Modules.UI.Smithy.Instance.CraftContent.Data;
using UnityEngine;
using UnityEngine.Serialization;

namespace Prividex.Code.Modules.UI.Smithy.Instance.CraftContent
{
    internal class CraftRecipesFactory : ConvergedMonoBehaviour
    {
        /// <summary>
        /// FormerlySerializedAs keeps values that were serialized under the old field name
        /// "recipePrefab".
        /// </summary>
        [SerializeField]
        [FormerlySerializedAs("recipePrefab")]
        private GameObject largeRecipePrefab;
        [SerializeField]
        private GameObject compactRecipePrefab;

        private IPool pool;

        private enum RecipeTypes
        {
            LargeRecipe,
            CompactRecipe
        }

        protected override void Awake()
        {
            base.Awake();

            pool = Convergence.Ask<IPool>();

            // This check lets several factories share one pool without registering the same key
            // twice.
            if (pool.IsPrefabTypeRegistered(RecipeTypes.LargeRecipe) == false)
            {
                pool.RegisterPrefabType(RecipeTypes.LargeRecipe, largeRecipePrefab);
            }

            if (pool.IsPrefabTypeRegistered(RecipeTypes.CompactRecipe) == false)
            {
                pool.RegisterPrefabType(RecipeTypes.CompactRecipe, compactRecipePrefab);
            }
        }

        internal GameObject ProduceLargeRecipe(Transform parent)
        {
            return pool.TakeFromPool(RecipeTypes.LargeRecipe, parent);
        }

        internal GameObject ProduceCompactRecipe(Transform parent)
        {
            return pool.TakeFromPool(RecipeTypes.CompactRecipe, parent);
        }

        internal void DisposeOfRecipe(GameObject recipe)
        {
            if (recipe == null)
            {
                throw new Exception("Cannot dispose the Recipe because it is null, sorry.");
            }

            pool.CollectGameObjectToPool(recipe);
        }
    }
}
