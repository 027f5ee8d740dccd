/*
 * Keeps each battle participant's buff list in step with server events and hands that list to the
 * battlefield's buff view. Start wires the notifiers. Buffs arrive either as full BuffData, which
 * is complete at once, or as state entries, which give only an effect id and a count.
 * SupplementModels fills incomplete models from a SpellData cache, or else fetches the spell info
 * from the server. The shared buffsModel and spellsDatasCache outlive each battlefield, while view
 * and gameState are set anew by every HandleNewBattlefield.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Prividex.Code.Common.Data.Battle;
using Prividex.Code.Common.Data.Battle.EventDatas.FieldChangeDatas;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Common.Interfaces.Battle;
using Prividex.Code.Common.Interfaces.GameStateDatas;
using Prividex.Code.Common.Interfaces.UI.MessageDisplay;
using Prividex.Code.Common.Utils;
using Prividex.Code.Common.Xml;
using UnityEngine;

namespace Prividex.Code.Modules.Battle.Battlefield.Buffs
{
	/// <summary>
	/// Converts battle events into OneBuffModel entries inside one AllBuffsModel, per participant
	/// id, and fetches missing spell text and images.
	/// </summary>
	internal class AllBuffsController : com.rensavik.Unity.Converged.ConvergedMonoBehaviour
	{
		/// <summary>
		/// Created once in Start and shared by reference with every view; battlefield destroy
		/// clears it but never replaces it.
		/// </summary>
		private AllBuffsModel buffsModel;
		private IBattleBuffsPathsProvider pathsProvider;
		private ITextureProvider textureProvider;
		private AllBuffsView view;

		private IAllBattleParticipantsModel participantsModel;

		private XmlDataProvider xmlLoader;
		private IBattleGameStateData gameState;

		/// <summary>
		/// Holds one SpellData per ArticuleId, because a fetched entry replaces any older one with
		/// the same id; it persists across battlefields so later buffs can be filled without a
		/// request.
		/// </summary>
		private List<SpellData> spellsDatasCache;

		/// <summary>
		/// Resolves every dependency through Convergence and subscribes the handlers; the notifier
		/// lookups are asserted, while the XML loader, paths provider and texture provider are not.
		/// </summary>
		private void Start()
		{
			spellsDatasCache = new List<SpellData>();

			MyAssert.IsNotNull(Convergence, "AllBuffsController, Start, Convergence");

			IExtendedClientDataProcessedNotifier extendedClientDataProcessedNotifier = Convergence.Ask<IExtendedClientDataProcessedNotifier>();
			MyAssert.IsNotNull(extendedClientDataProcessedNotifier, "AllBuffsController, Start, extendedClientDataProcessedNotifier");
			extendedClientDataProcessedNotifier.OnExtendedClientDataProcessed += HandleExtendedClientDataProcessed;

			IBattleTurnChangeNotifier battleTurnChangeNotifier = Convergence.Ask<IBattleTurnChangeNotifier>();
			MyAssert.IsNotNull(battleTurnChangeNotifier, "AllBuffsController, Start, battleTurnChangeNotifier");
			battleTurnChangeNotifier.OnBattleTurnChange += HandleTurnChange;

			IBuffAddAndEndNotifier buffsAddAndEndNotifier = Convergence.Ask<IBuffAddAndEndNotifier>();
			MyAssert.IsNotNull(buffsAddAndEndNotifier, "AllBuffsController, Start, buffsAddAndEndNotifier");
			buffsAddAndEndNotifier.OnBuffAdded += HandleBuffAdded;
			buffsAddAndEndNotifier.OnBuffEnded += HandleBuffEnded;

			IStateStorageChangeArriveNotifier stateStorageChangeArriveNotifier = Convergence.Ask<IStateStorageChangeArriveNotifier>();
			MyAssert.IsNotNull(stateStorageChangeArriveNotifier, "AllBuffsController, Start, stateStorageChangeArriveNotifier");
			stateStorageChangeArriveNotifier.OnStateStorageChangeArrive += HandleStateStorageChange;

			xmlLoader = Convergence.Ask<XmlDataProvider>();
			pathsProvider = Convergence.Ask<IBattleBuffsPathsProvider>();
			textureProvider = Convergence.Ask<ITextureProvider>();
			buffsModel = ScriptableObject.CreateInstance<AllBuffsModel>();

			IAllBattleParticipantsModelProvider allBattleParticipantsModelProvider = Convergence.Ask<IAllBattleParticipantsModelProvider>();
			MyAssert.IsNotNull(allBattleParticipantsModelProvider, "AllBuffsController, Start, allBattleParticipantsModelProvider");
			participantsModel = allBattleParticipantsModelProvider.GetAllBattleParticipantsModel();

			INewBattlefieldNotifier newBattlefieldNotifier = Convergence.Ask<INewBattlefieldNotifier>();
			MyAssert.IsNotNull(newBattlefieldNotifier, "AllBuffsController, Start, newBattlefieldNotifier");
			newBattlefieldNotifier.OnNewBattlefield += HandleNewBattlefield;

			IBattlefieldDestroyNotifier battlefieldDestroyNotifier = Convergence.Ask<IBattlefieldDestroyNotifier>();
			MyAssert.IsNotNull(battlefieldDestroyNotifier, "AllBuffsController, Start, battlefieldDestroyNotifier");
			battlefieldDestroyNotifier.OnBattlefieldDestroy += HandleBattlefieldDestroy;
		}

		/// <summary>
		/// Handles the new battlefield.
		/// </summary>
		/// <param name="newBattlefield">New battlefield.</param>
		private void HandleNewBattlefield(GameObject newBattlefield)
		{
			DebugTimeTracker.Log("AllBuffsController.HandleNewBattlefield start.");

			MyAssert.IsNotNull(Convergence, "AllBuffsController, HandleNewBattlefield, Convergence");

			// gameState supplies the spell info link that SupplementModels asserts on, so a server
			// fetch only works after this handler has run at least once.
			IBattleGameStateDataProvider gameStateDataProvider = Convergence.Ask<IBattleGameStateDataProvider>();
			MyAssert.IsNotNull(gameStateDataProvider, "AllBuffsController, HandleNewBattlefield, gameStateDataProvider");
			gameState = gameStateDataProvider.GetStateData();

			MyAssert.IsNotNull(newBattlefield, "AllBuffsController, HandleNewBattlefield, newBattlefield");
			view = newBattlefield.GetComponent<AllBuffsView>();
			MyAssert.IsNotNull(view, "AllBuffsController, HandleNewBattlefield, view");

			// The view gets the same model instances the controller keeps mutating, so later buff
			// changes reach it without new assignments; Ready is called only after both models are
			// set.
			view.BuffsModel = buffsModel;
			view.ParticipantsModel = participantsModel;
			view.Ready();

			DebugTimeTracker.Log("AllBuffsController.HandleNewBattlefield end.");
		}

		private void HandleTurnChange(bool wasMyTurn, bool hasBattleIdChanged)
		{
			MyAssert.IsNotNull(participantsModel, "AllBuffsController, HandleTurnChange, participantsModel");
			// When wasMyTurn is true the left fore participant's durations go down; otherwise the
			// right fore participant's do, and only when its id is valid.
			if (wasMyTurn)
			{
				MyAssert.IsNotNull(buffsModel, "AllBuffsController, HandleTurnChange, buffsModel");
				buffsModel.DecrementDurations(participantsModel.LeftForeParticipantId);
			}
			else
			{
				if (participantsModel.IsRightParticipantIdGood)
				{
					MyAssert.IsNotNull(buffsModel, "AllBuffsController, HandleTurnChange, buffsModel 2");
					buffsModel.DecrementDurations(participantsModel.RightForeParticipantId);
				}
			}
		}

		private void HandleBattlefieldDestroy()
		{
			MyAssert.IsNotNull(buffsModel, "AllBuffsController, HandleBattlefieldDestroy, buffsModel");
			// The model is emptied rather than recreated, so the next battlefield's view receives
			// the same instance.
			buffsModel.Clear();

			// The null check lets a repeated destroy, or one before any battlefield, pass without
			// touching a view.
			if (view != null)
			{
				view.Shutdown();
				view = null;
			}
		}

		//=====state storage callbacks
		private void HandleStateStorageChange(StateStorageChangeData changeData)
		{
			MyAssert.IsNotNull(changeData, "AllBuffsController, HandleStateStorageChange, changeData");
			MyAssert.IsNotNull(changeData.StateEntryData, "AllBuffsController, HandleStateStorageChange, StateEntryData");

			// The change carries one entry; it is handled like the entries of a full snapshot,
			// then the participant's incomplete models are supplemented.
			List<StateEntryData> entryDatas = new List<StateEntryData> { changeData.StateEntryData };
			foreach (StateEntryData entryData in entryDatas)
			{
				ProcessEntryDataForParticipant(changeData.UserId, entryData);
			}

			StartCoroutine(SupplementModels(changeData.UserId));
		}

		//=====buff callbacks
		private void HandleBuffAdded(BuffAddedData buffAddedData)
		{
			MyAssert.IsNotNull(buffAddedData, "AllBuffsController, HandleBuffAdded, buffAddedData");
			// Each added buff becomes a new complete model; existing models of the participant are
			// left as they are.
			ProcessBuffDataForParticipant(buffAddedData.UserId, buffAddedData.BuffData);
		}

		private void HandleBuffEnded(BuffEndedData buffEndedData)
		{
			MyAssert.IsNotNull(buffsModel, "AllBuffsController, HandleBuffEnded, buffsModel");
			MyAssert.IsNotNull(buffEndedData, "AllBuffsController, HandleBuffEnded, buffEndedData");
			// Removes exactly one model, matched by its unique id rather than by effect id.
			buffsModel.RemoveBuffFromParticipant(buffEndedData.UserId, buffEndedData.UniqueId);
		}

		//=====extended client data callback
		private void HandleExtendedClientDataProcessed(ExtendedClientData clientData)
		{
			MyAssert.IsNotNull(buffsModel, "AllBuffsController, HandleExtendedClientDataProcessed, buffsModel");
			MyAssert.IsNotNull(clientData, "AllBuffsController, HandleExtendedClientDataProcessed, clientData");

			// A full snapshot replaces everything the participant had, so the old buffs are
			// cleared before the snapshot's buffs and then its state entries are added.
			buffsModel.ClearBuffsForParticipant(clientData.UserId);

			MyAssert.IsNotNull(clientData.Buffs, "AllBuffsController, HandleExtendedClientDataProcessed, Buffs");
			foreach (BuffData buffData in clientData.Buffs)
			{
				ProcessBuffDataForParticipant(clientData.UserId, buffData);
			}

			MyAssert.IsNotNull(clientData.StateEntries, "AllBuffsController, HandleExtendedClientDataProcessed, StateEntries");
			foreach (StateEntryData entryData in clientData.StateEntries)
			{
				ProcessEntryDataForParticipant(clientData.UserId, entryData);
			}

			StartCoroutine(SupplementModels(clientData.UserId));
		}

		/// <summary>
		/// Runs in two phases: first it fills incomplete models from the cache, then it requests
		/// the ids still missing and waits frame by frame for the reply. Example: incomplete models
		/// with EffectIds 5, 5 and 7 and a cache holding 7; the 7 is completed locally and the
		/// request carries "5,5", since the ids are not deduplicated.
		/// </summary>
		private IEnumerator SupplementModels(int participantId)
		{
			MyAssert.IsNotNull(buffsModel, "AllBuffsController, SupplementModels, buffsModel");
			List<OneBuffModel> buffsForParticipant = buffsModel.GetBuffsForParticipant(participantId);
			MyAssert.IsNotNull(buffsForParticipant, "AllBuffsController, SupplementModels, buffsForParticipant");
			// Only this snapshot of incomplete models is supplemented; models added while the
			// request is pending are not in the list.
			List<OneBuffModel> buffsModelsToSupplement = buffsForParticipant.Where(model => !model.IsComplete).ToList();
			MyAssert.IsNotNull(buffsModelsToSupplement, "AllBuffsController, SupplementModels, buffsModelsToSupplement");
			if (buffsModelsToSupplement.Any())
			{
				//take info from cached datas
				foreach (OneBuffModel buffModel in buffsModelsToSupplement)
				{
					MyAssert.IsNotNull(buffModel, "AllBuffsController, SupplementModels, buffModel");
					MyAssert.IsNotNull(spellsDatasCache, "AllBuffsController, SupplementModels, spellsDatasCache");
					// The null-conditional lets null cache entries be skipped without throwing.
					SpellData spellData = spellsDatasCache.Find(data => data?.ArticuleId == buffModel.EffectId);
					if (spellData != null)
					{
						buffModel.Title = spellData.Title;
						buffModel.Description = spellData.Description;
						buffModel.ImageName = spellData.ImageName;
						buffModel.IsComplete = true;
						// The texture is requested only when the spell data gave an image name.
						if (buffModel.ImageName != null)
						{
							LoadBuffImage(buffModel);
						}
					}
				}

				//load from the server
				List<int> idsList = buffsModelsToSupplement
					.Where(data => data != null && !data.IsComplete)
					.Select(data => data.EffectId)
					.ToList();

				MyAssert.IsNotNull(idsList, "AllBuffsController, SupplementModels, idsList");
				if (idsList.Any())
				{
					// Only the success callback sets this flag, and the loop below yields each
					// frame until it does.
					bool isLoaded = false;
					string ids = string.Join(",", idsList);
					// The ids are sent as one comma-separated spell_ids parameter to the link
					// taken from gameState.
					Dictionary<string, string> param = new Dictionary<string, string> { { "spell_ids", ids } };
					MyAssert.IsNotNull(xmlLoader, "AllBuffsController, SupplementModels, xmlLoader");
					MyAssert.IsNotNull(gameState, "AllBuffsController, SupplementModels, gameState");
					xmlLoader.FetchAsync(gameState.SpellsInfoLink, param, uri =>
					{
						// The reply is read as root, then spells, then spell elements; if either
						// node is missing, nothing is filled, yet the coroutine is still released.
						System.Xml.Linq.XElement spellsNode = uri.Root?.Element("spells");
						IEnumerable<System.Xml.Linq.XElement> spellsList = spellsNode?.Elements("spell");

						if (spellsList != null)
						{
							foreach (System.Xml.Linq.XElement node in spellsList)
							{
								SpellData spellData = new SpellData(node);
								MyAssert.IsNotNull(spellsDatasCache, "AllBuffsController, HandleSpellsInfo, spellsDatasCache");
								// Removing the old entry before adding keeps a single cache entry
								// per ArticuleId, and the latest fetched data wins.
								SpellData existingData = spellsDatasCache.Find(data => data.ArticuleId == spellData.ArticuleId);
								if (existingData != null)
								{
									spellsDatasCache.Remove(existingData);
								}
								spellsDatasCache.Add(spellData);

								MyAssert.IsNotNull(buffsModelsToSupplement, "AllBuffsController, HandleSpellsInfo, buffsModelsToSupplement");
								// Every incomplete model sharing this EffectId is filled, so stacked
								// models are completed together.
								foreach (OneBuffModel buffModel in buffsModelsToSupplement.FindAll(model => model != null && model.EffectId == spellData.ArticuleId))
								{
									buffModel.ImageName = spellData.ImageName;
									buffModel.Title = spellData.Title;
									buffModel.Description = spellData.Description;
									buffModel.IsComplete = true;
									if (buffModel.ImageName != null)
									{
										LoadBuffImage(buffModel);
									}
								}
							}
						}
						isLoaded = true;
					}, error =>
					{
						// On a failed fetch it sends a silent bug report, ejects from the battle
						// and shows the localized connection error message.
						Convergence.Ask<Prividex.Code.Modules.BugReporterProxy.Abstractions.IBugReporterProxy>().SendSilentBugReport("Could not load spells or consumables supplementary data. Eject! Eject!", "AllBuffsController, method SupplementModels, could not load spells or consumables supplementary data, sorry. Eject! Eject!", false);
						Convergence.Ask<IBattleEmergencyCatapulta>().EjectEject();
						Convergence.Ask<IMessageDisplay>().ShowMessage(Convergence.Ask<IRawLocalizationDataProvider>().GetLocalizedString("common.ConnectionError"));
					});
					while (!isLoaded)
					{
						yield return null;
					}
				}
			}
		}

		/// <summary>
		/// An EffectId of 0 is ignored. A positive Value replaces the participant's models for that
		/// effect with Value new models, but only for Consumable or Spell types; other types are
		/// just removed. A Value of 0 removes them, and a negative Value changes nothing. Example:
		/// a Spell entry with Value 3 drops old models for its effect and adds three.
		/// </summary>
		private void ProcessEntryDataForParticipant(int participantId, StateEntryData entryData)
		{
			MyAssert.IsNotNull(entryData, "AllBuffsController, ProcessEntryDataForParticipant, entryData");
			if (entryData.EffectId != 0)
			{
				if (entryData.Value > 0)
				{
					MyAssert.IsNotNull(buffsModel, "AllBuffsController, ProcessEntryDataForParticipant, buffsModel");
					// Removing first makes the entry set an absolute count rather than add to the
					// old one.
					buffsModel.RemoveBuffsFromParticipantByEffectId(participantId, entryData.EffectId);

                    if (entryData.Type == StateEntryData.BuffType.Consumable || entryData.Type == StateEntryData.BuffType.Spell)
                    {
                        // One model per unit of Value, so stacked effects show as separate icons
                        // that SupplementModels later completes together.
                        for (int i = 0; i < entryData.Value; i++)
                        {
                            OneBuffModel buffModel = ScriptableObject.CreateInstance<OneBuffModel>();
                            MyAssert.IsNotNull(buffModel, "AllBuffsController, ProcessEntryDataForParticipant, buffModel");
                            buffModel.SetEntryData(entryData);
                            buffsModel.AddBuffForParticipant(participantId, buffModel);

                            if (buffModel.ImageName != null)
                            {
                                LoadBuffImage(buffModel);
                            }
                        }
                    }
                }
				else if (entryData.Value == 0)
				{
					MyAssert.IsNotNull(buffsModel, "AllBuffsController, ProcessEntryDataForParticipant, buffsModel 2");
					buffsModel.RemoveBuffsFromParticipantByEffectId(participantId, entryData.EffectId);
				}
			}
		}

		/// <summary>
		/// Joins the buff image directory with the model's image name and sets the texture on the
		/// model when the async load finishes, so the view sees the image later.
		/// </summary>
		private void LoadBuffImage(OneBuffModel buffModel)
		{
			string pathToBuffImage = buffModel.ImageName;
			MyAssert.IsNotNull(pathsProvider, "AllBuffsController, LoadBuffImage, pathsProvider");
			string fullPathToBuffImage = pathsProvider.GetPathToBattleBuffsImageDirectory() + pathToBuffImage;
			MyAssert.IsNotNull(textureProvider, "AllBuffsController, LoadBuffImage, textureProvider");
			textureProvider.GetRemoteTextureAsync(fullPathToBuffImage, texture2D => buffModel.Texture = texture2D, true);
		}

		/// <summary>
		/// BuffData already carries the display fields, so the model is marked complete and never
		/// sent to the server; its texture load starts before it is added to the participant's
		/// list.
		/// </summary>
		private void ProcessBuffDataForParticipant(int participantId, BuffData buffData)
		{
			OneBuffModel buffModel = ScriptableObject.CreateInstance<OneBuffModel>();
			MyAssert.IsNotNull(buffModel, "AllBuffsController, ProcessBuffDataForParticipant, buffModel");
			buffModel.SetBuffData(buffData);
			buffModel.IsComplete = true;
			string pathToBuffImage = buffModel.ImageName;
			MyAssert.IsNotNull(pathsProvider, "AllBuffsController, ProcessBuffDataForParticipant, pathsProvider");
			string fullPathToBuffImage = pathsProvider.GetPathToBattleBuffsImageDirectory() + pathToBuffImage;
			MyAssert.IsNotNull(textureProvider, "AllBuffsController, ProcessBuffDataForParticipant, textureProvider");
			textureProvider.GetRemoteTextureAsync(fullPathToBuffImage, texture2D => buffModel.Texture = texture2D, true);

			MyAssert.IsNotNull(buffsModel, "AllBuffsController, ProcessBuffDataForParticipant, buffsModel");

			buffsModel.AddBuffForParticipant(participantId, buffModel);
		}
	}
}
