/*
 * Branches inspector-configured actions on the language provider's current language in Start.
 * Entries flagged IsMe are not compared; instead they push the current player's competence values
 * into the provider as me-parameters. If no other entry matched, an IsMe entry supplies the
 * fallback. That fallback is either its ElseAction, or reprogramming the provider to its Language
 * followed by its Action.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Prividex.Code.Common.Abstractions.CompetenceStoreAbstractions;
using Prividex.Code.Common.Abstractions.InternalLanguageAbstractions;
using Prividex.Code.Common.Abstractions.PlayerData;
using Prividex.Code.Modules.MainConvergenceShortcut;
using UnityEngine;
using UnityEngine.Events;


namespace Prividex.Code.Modules.DesignerModules.DesignerLogicBranchers
{
	internal partial class DesignerInternalLanguageLogicBrancher : MonoBehaviour
	{
		[SerializeField] private List<LanguageActionPair> langsAndActions;
		
		void Start()
		{
			ILanguageProvider languageProvider = MainConvergence.Ask<ILanguageProvider>();
			IPlayerModel model = MainConvergence.Ask<ICurrentPlayerModelProvider>().GetPlayerModel();
			
			// Takes every competence key from the player's store plus five fixed keys and sets
			// each as a me-parameter with the store's value. It runs once for each IsMe entry in
			// the list.
			Action MeLogic = () =>
			{
				IPlayerCompetenceStore store = MainConvergence.Ask<IPlayerModelCompetenceStoreProvider>().GetStoreForPlayerModel(model);
				IEnumerable<string> competences = store.GetAll();
				competences = competences.Append(Literals.Race);
				competences = competences.Append(Literals.RankName);
				competences = competences.Append(Literals.IfManyLevelUp);
				competences = competences.Append(Literals.OrganizationFullName);
				competences = competences.Append(Literals.OrganizationShortName);

				foreach (string competence in competences)
				{
					languageProvider.SetMeParameter(competence, store.Get(competence));
				}
			};
			
			bool matched = false;

			foreach (LanguageActionPair pair in langsAndActions)
			{
				// IsMe entries never count toward matched, and neither their Action nor their
				// ElseAction fires here.
				if (pair.IsMe)
				{
					MeLogic.Invoke();
					continue;
				}
				
				if (pair.Language == languageProvider.CurrentLanguage)
				{
					matched = true;
					pair.Action?.Invoke();
				}
				else
				{
					pair.ElseAction?.Invoke();
				}
			}

			if (!matched)
			{
				// A non-IsMe entry whose Language equals the current language would already have
				// set matched, so only an IsMe entry can be found here.
				LanguageActionPair actionPair = langsAndActions.FirstOrDefault(x => x.ElseAction != null && x.Language == languageProvider.CurrentLanguage);
				
				if (actionPair != null)
				{
					langsAndActions.FirstOrDefault(x => x.ElseAction != null && x.Language == languageProvider.CurrentLanguage).ElseAction.Invoke();
					return;
				}
				
				// The IsMe entry's Language and Action are used directly; with no IsMe entry in the
				// list, nothing runs.
				LanguageActionPair corresponding = langsAndActions.FirstOrDefault(lap => lap.IsMe);
				if (corresponding == null)
				{
					return;
				}

				languageProvider.ReprogramInjectionByLabel(Literals.ActionPairsNamedMe, corresponding.Language);
				corresponding.Action.Invoke();
			}
		}
	}
}
