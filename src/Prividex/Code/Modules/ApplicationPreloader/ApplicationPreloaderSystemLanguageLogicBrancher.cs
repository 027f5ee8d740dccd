/*
 * On start, invokes the UnityEvent of each configured pair whose language equals the device's
 * system language, in list order, so a scene can branch its setup by language.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

namespace Prividex.Code.Modules.ApplicationPreloader
{
	internal class ApplicationPreloaderSystemLanguageLogicBrancher : MonoBehaviour
	{
		[Serializable]
		private class LanguageActionPair
		{
			[SerializeField] internal SystemLanguage Language;
			[SerializeField] internal UnityEvent Action;
		}

		[SerializeField] private List<LanguageActionPair> actions;

		private void Start()
		{
			var systemLanguage = Application.systemLanguage;
			
			// Every matching entry fires, so several pairs listing the same language all run their
			// actions; if none match, nothing happens.
			foreach (var raceActionPair in actions.Where(raceActionPair => raceActionPair.Language == systemLanguage))
			{
				raceActionPair.Action?.Invoke();
			}
		}
	}
}
