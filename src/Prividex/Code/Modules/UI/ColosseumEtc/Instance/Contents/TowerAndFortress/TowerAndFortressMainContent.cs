/*
 * Drives a tower-and-fortress instance screen by polling status and routing each reply to the
 * matching stage panel. Start wires the cooldown, bidding and combat panels to Refresh, hides
 * every status-dependent object, blocks exit and begins polling every five seconds. Each reply
 * activates only the objects tagged with the reply's status code, then either hands the XML root
 * to a stage panel or just changes the exit rule. Panels call Refresh when their countdown ends,
 * which asks for status through the same loader.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Prividex.Code.Modules.MainConvergenceShortcut;
using Prividex.Code.Modules.Tweener.Abstractions;
using UnityEngine;
#pragma warning disable 0649

namespace Prividex.Code.Modules.UI.ColosseumEtc.Instance.Contents.TowerAndFortress
{
	internal class TowerAndFortressMainContent : MonoBehaviour
	{
		[SerializeField]
		private SubContents.CoolDown.TowerAndFortressCoolDownSubContent coolDownSubContent;
		[SerializeField]
		private SubContents.Bidding.TowerAndFortressBiddingSubContent biddingSubContent;
		[SerializeField]
		private SubContents.Combat.TowerAndFortressCombatSubContent combatSubContent;
		/// <summary>
		/// These objects are shown only while the status equals their StatusCode, and all of them
		/// start hidden.
		/// </summary>
		[SerializeField]
		internal List<TowerAndFortressStatusCodeImplementation> statusDependent;
		[SerializeField]
		private bool isCrystalMode;

		private ITweener tweener;
		private bool isDestroyed;

		private TowerAndFortressDataLoader dataLoader;

		private ITween statusCallTween;

		private ColosseumEtcInstanceExitController exitController;

		private void Start()
		{
			this.tweener = MainConvergence.Ask<ITweener>();

			this.dataLoader = MainConvergence.Ask<TowerAndFortressDataLoader>();
			this.exitController = MainConvergence.Ask<ColosseumEtcInstanceExitController>();

			this.combatSubContent.Setup(this.isCrystalMode, this.Refresh);
			
			this.coolDownSubContent.Setup(this.Refresh);

			this.biddingSubContent.Setup(this.isCrystalMode, this.Refresh);
			
			this.statusDependent.ForEach(implementation => implementation.gameObject.SetActive(false));
			this.exitController.DisallowExit();

			this.AskStatusPeriodically();
		}

		private void Refresh()
		{
			this.dataLoader.AskStatusNowIfNotBusy(this.HandleStatus);
		}

		private void AskStatusPeriodically()
		{
			this.dataLoader.AskStatusNowIfNotBusy(this.HandleStatus);
			// Each call schedules the next one and replaces statusCallTween, so OnDestroy always
			// kills the pending call.
			statusCallTween = this.tweener.DelayedCall(5.0f, this.AskStatusPeriodically);
		}

		private void HandleStatus(XDocument xDocument)
		{
			// A reply can arrive after this object is destroyed; in that case it is dropped.
			if (this.isDestroyed)
				return;

			var xRoot = xDocument.Root;
			if (xRoot == null)
				throw new Exception($"{nameof(TowerAndFortressMainContent)} got null xDocument Root in status.");
			
			// A missing status attribute gives 0 before the cast; any code with no case below
			// throws.
			var statusCode = (TowerAndFortressStatusCodes)Convert.ToInt32(xRoot.Attribute("status")?.Value);
			
			this.statusDependent.ForEach(implementation => implementation.gameObject.SetActive(implementation.StatusCode == statusCode));

			switch (statusCode)
			{
				case TowerAndFortressStatusCodes.CoolingDown:
					this.coolDownSubContent.ProcessCoolingDownState(xRoot);
					break;
				case TowerAndFortressStatusCodes.Bidding:
					this.biddingSubContent.ProcessBiddingState(xRoot);
					break;
				// Only the exit rule changes in this state; no panel is updated.
				case TowerAndFortressStatusCodes.PreparingForCombat:
					this.exitController.DisallowExit();
					break;
				case TowerAndFortressStatusCodes.Combat:
					this.combatSubContent.ProcessCombatState(xRoot);
					break;
				case TowerAndFortressStatusCodes.Finish:
					this.exitController.AllowExit();
					break;
				default:
					throw new Exception($"{nameof(TowerAndFortressMainContent)} does not support status code '{statusCode}', sorry.");
			}
		}

		private void OnDestroy()
		{
			this.statusCallTween?.Kill();
			this.isDestroyed = true;
		}
	}
}
