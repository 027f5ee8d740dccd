/*
 * Loads the ability effect descriptors once at startup and answers lookups from them. ReadyUp
 * waits for the host name provider to be ready, then Go downloads the descriptor file and parses
 * it with BattleAbilitiesEffectsSerializer. A network, HTTP or parse failure leaves an empty list
 * instead. IsReady and OnReady fire after either outcome, and GetEffectData asserts the list
 * exists, so lookups belong after ready.
 */
using com.rensavik.Unity.Converged;
using Prividex.Code.Common.Data.Battle;
using Prividex.Code.Common.EnumsAndConstants;
using Prividex.Code.Common.EnumsAndConstants.Battle;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Common.Interfaces.Battle;
using Prividex.Code.Common.Utils;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;

namespace Prividex.Code.Modules.Battle.Battlefield.Effects
{
	class BattleAbilityEffectsDataProvider : ConvergedMonoBehaviour, IBattleAbilityEffectDataProvider, IMustReadyOnApplicationStart
	{
		List<AbilityEffectsCollection> list;

        public event Action OnReady;

        public bool IsReady { get; private set; }
        
	    public AbilityEffectData GetEffectData(int effectArticuleId, Races race, BattleParticipantTypes participantType)
		{
			MyAssert.IsNotNull(list, "BattleAbilityEffectsDataProvider, GetEffectData, list");
			// The first collection listing the id wins; null when none matches, otherwise that
			// collection chooses by race and participant type.
			var effectCollection = list.Find(data =>
			{
			    MyAssert.IsNotNull(data, "BattleAbilityEffectsDataProvider, GetEffectData, data");
			    MyAssert.IsNotNull(data.ArticuleIds, "BattleAbilityEffectsDataProvider, GetEffectData, ArticuleIds");
			    return data.ArticuleIds.Contains(effectArticuleId);
            });
			return effectCollection?.GetEffectData(race, participantType);
        }

	    public List<AbilityEffectsCollection> GetEffectsCollections() => list;

        public void ReadyUp()
        {
            MyAssert.IsNotNull(Convergence, "BattleAbilityEffectsDataProvider, ReadyUp, Convergence");
            var hostnameProvider = Convergence.Ask<IMainHostNameProvider>();
            MyAssert.IsNotNull(hostnameProvider, "BattleAbilityEffectsDataProvider, ReadyUp, hostnameProvider");
            
            if (hostnameProvider.IsReady)
            {
                Go();
            }
            else
            {
                // Defers the download until the host name provider reports ready.
                hostnameProvider.OnReady += Go;
            }
        }
        
		void Go() {
		    var pathProvider = Convergence.Ask<IBattleAbilitiesPathsProvider>();
		    MyAssert.IsNotNull(pathProvider, "BattleAbilityEffectsDataProvider, ReadyUp, pathProvider");
			var request = UnityWebRequest.Get(pathProvider.GetPathToAbilitiesEffectsDescriptorFile());
			StartCoroutine(Cmd());
			
			IEnumerator Cmd()
			{
			    MyAssert.IsNotNull(request, "BattleAbilityEffectsDataProvider, Go, request");
				yield return request.SendWebRequest();
			    MyAssert.IsNotNull(request, "BattleAbilityEffectsDataProvider, Go, request 2");
				if (request.isHttpError || request.isNetworkError)
				{
					// An empty list on failure makes every lookup return null rather than hitting
					// a null list.
					list = new List<AbilityEffectsCollection>();
					Debug.LogError(request.error);
				}
				else
				{
					var buffer = request.downloadHandler.data;
					var jsonData = Encoding.UTF8.GetString(buffer);
					try
					{
						var serializer = JsonUtility.FromJson<BattleAbilitiesEffectsSerializer>(jsonData);
					    MyAssert.IsNotNull(serializer, "BattleAbilityEffectsDataProvider, Go, serializer");
						list = serializer.Collections;
					}
					catch (Exception e)
					{
						list = new List<AbilityEffectsCollection>();
						Debug.LogError(e);
					}
				}

				// Set on success and failure alike, so readiness is reported whether or not data
				// loaded.
				IsReady = true;
				OnReady?.Invoke();
				// The request is disposed only after the OnReady handlers have run.
				request.Dispose();
			}
		}
	}
}
