/*
 * Turns battle events into notifications on a battlefield's notification view. Start resolves the
 * participant and battle models from Convergence, then subscribes one handler to each of six
 * notifiers. Every handler that shows something builds a fresh OneBattleNotificationModel, sets
 * its Type (values come from both CustomBattleNotificationTypes and InstantNotificationTypes) and
 * passes it to the view's ShowInstantNotification. The view reference exists only after the
 * new-battlefield event, so every show call checks for it first. Server notifications pass through
 * two switches: the first drops some types outright, and the second maps invoker and target ids to
 * participant roles and rewrites the type from the local player's side.
 */
using static Prividex.Code.Common.Data.Battle.BattleProtocol;
using Prividex.Code.Common.Data.Battle.EventDatas.FieldChangeDatas;
using Prividex.Code.Common.EnumsAndConstants.Battle;
using Prividex.Code.Common.Interfaces.Battle;
using Prividex.Code.Common.Utils;
using com.rensavik.Unity.Converged;
using UnityEngine;


namespace Prividex.Code.Modules.Battle.Battlefield.Notifications
{
    /// <summary>
    /// Turns battle events into notifications on the view of the current battlefield; events before
    /// a battlefield exists are dropped, not queued.
    /// </summary>
    internal class BattleNotificationsController: ConvergedMonoBehaviour
    {
        /// <summary>
        /// Null until HandleNewBattlefield runs, and replaced on each later battlefield, so notices
        /// only ever reach the most recent battlefield's view.
        /// </summary>
        BattleNotificationsView             view;
        
        /// <summary>
        /// Both models are read once in Start and kept for the controller's lifetime; handlers read
        /// them at event time rather than caching values.
        /// </summary>
        IAllBattleParticipantsModel         allBattleParticipantsModel;
        IBattlefieldModel                   battlefieldModel;


        // unity events
        //--------------------------------------

        void Start()
        {
            // Each dependency is resolved from Convergence and asserted non-null before it is
            // used.
            IAllBattleParticipantsModelProvider     allBattleParticipantsModelProvider  
                = Convergence.Ask<IAllBattleParticipantsModelProvider>();
            MyAssert.IsNotNull(allBattleParticipantsModelProvider,  
                "BattleNotificationsController, Start, allBattleParticipantsModelProvider");
            allBattleParticipantsModel          
                = allBattleParticipantsModelProvider.GetAllBattleParticipantsModel();
            
            IBattleModelProvider                    battleModelProvider                 
                = Convergence.Ask<IBattleModelProvider>();
            MyAssert.IsNotNull(battleModelProvider, 
                "BattleNotificationsController, Start, battleModelProvider");
            // The models are fetched before any subscription below, so a handler can only run
            // after these fields have been assigned.
            battlefieldModel                    = battleModelProvider.GetBattleModel();
            
            
            // notifications
            //--------------------------------------
            
            IBattleNotificationsDispatcher          battleNotificationsDispatcher       
                = Convergence.Ask<IBattleNotificationsDispatcher> ();
            MyAssert.IsNotNull(battleNotificationsDispatcher, 
                "BattleNotificationsController, Start, battleNotificationsDispatcher");
            // Subscriptions are made in Start and never removed here.
            battleNotificationsDispatcher.OnInstantNotificationFromServer               +=
                HandleInstantNotificationFromServer;

            
            IStatusCommandProcessedNotifier         statusCommandProcessedNotifier      
                = Convergence.Ask<IStatusCommandProcessedNotifier>();
            MyAssert.IsNotNull(statusCommandProcessedNotifier, 
                "BattleNotificationsController, Start, statusCommandProcessedNotifier");
            statusCommandProcessedNotifier.OnStatusCommandProcessed                     +=
                HandleStatusCommandProcessed;

            IBattleTurnChangeNotifier               battleTurnChangeNotifier            
                = Convergence.Ask<IBattleTurnChangeNotifier>();
            MyAssert.IsNotNull(battleTurnChangeNotifier, 
                "BattleNotificationsController, Start, battleTurnChangeNotifier");
            battleTurnChangeNotifier.OnBattleTurnChange                                 +=
                HandleBattleTurnChange;
            
            INewBattlefieldNotifier                 newBattlefieldNotifier              
                = Convergence.Ask<INewBattlefieldNotifier>();
            MyAssert.IsNotNull(newBattlefieldNotifier, 
                "BattleNotificationsController, Start, newBattlefieldNotifier");
            newBattlefieldNotifier.OnNewBattlefield                                     +=
                HandleNewBattlefield;
            
            IGameModeChangeNotifier                 gameModeChangeNotifier              
                = Convergence.Ask<IGameModeChangeNotifier>();
            MyAssert.IsNotNull(gameModeChangeNotifier, 
                "BattleNotificationsController, Start, gameModeChangeNotifier");
            gameModeChangeNotifier.OnGameModeChange                                     +=
                HandleGameModeChange;
            
            IOpponentChangeNotifier                 opponentChangeNotifier              
                = Convergence.Ask<IOpponentChangeNotifier>();
            MyAssert.IsNotNull(opponentChangeNotifier, 
                "BattleNotificationsController, Start, opponentChangeNotifier");
            opponentChangeNotifier.OnOpponentChange                                     +=
                HandleOpponentChange;
        }
        
        
        /// <summary>
        /// The event carries no data; the notice is only the OpponentChange type, with no value,
        /// invoker or target set.
        /// </summary>
        void HandleOpponentChange()
        {
            OneBattleNotificationModel      notificationModel   
                = ScriptableObject.CreateInstance<OneBattleNotificationModel>();
            MyAssert.IsNotNull(notificationModel, 
                "BattleNotificationsController, HandleOpponentChange, notificationModel");
            notificationModel.Type          = CustomBattleNotificationTypes.OpponentChange;

            // View is set only by HandleNewBattlefield, so notifications before that are
            // discarded.
            if (view != null)
            {
                view.ShowInstantNotification(notificationModel);
            }
        }
        
        
        /// <summary>
        /// Takes the view from the new battlefield object's component, so the previous
        /// battlefield's view stops receiving notices from this point on.
        /// </summary>
        void HandleNewBattlefield(GameObject newBattlefield)
        {
            // This log call and the one at the end bracket the handler for timing.
            DebugTimeTracker.Log("BattleNotificationsController.HandleNewBattlefield start.");
            MyAssert.IsNotNull(newBattlefield, 
                "BattleNotificationsController, HandleNewBattlefield, newBattlefield");
            view                                = newBattlefield.GetComponent<BattleNotificationsView>();
            MyAssert.IsNotNull(view, 
                "BattleNotificationsController, HandleNewBattlefield, view");
            // The view gets this controller's Convergence so it can resolve its own services.
            view.Convergence                    = Convergence;
            
            DebugTimeTracker.Log("BattleNotificationsController.HandleNewBattlefield end.");
        }

        
        /// <summary>
        /// The mode is read from the model when the event fires rather than passed in, so it
        /// reflects whatever the model holds at that moment.
        /// </summary>
        void HandleGameModeChange()
        {
            MyAssert.IsNotNull(battlefieldModel, 
                "BattleNotificationsController, HandleGameModeChange, battlefieldModel");
    
            // Only a switch into bot mode is announced; other mode changes show nothing.
            if (battlefieldModel.GameMode == GameModes.Bot)
            {
                OneBattleNotificationModel        notificationModel   
                    = ScriptableObject.CreateInstance<OneBattleNotificationModel>();
                MyAssert.IsNotNull(notificationModel, 
                    "BattleNotificationsController, HandleGameModeChange, notificationModel");
                notificationModel.Type        = CustomBattleNotificationTypes.BotModeActivated;
                
                if (view != null)
                {
                    view.ShowInstantNotification(notificationModel);
                }
            }
        }

        
        /// <summary>
        /// Status commands can repeat the turn notice without a turn change, because this path does
        /// not compare against any previous turn state.
        /// </summary>
        void HandleStatusCommandProcessed()
        {
            MyAssert.IsNotNull(battlefieldModel, 
                "BattleNotificationsController, HandleStatusCommandProcessed, battlefieldModel");
            // After a status command the turn notice is recomputed from the model, even if the
            // turn has not changed.
            NotifyTurn(battlefieldModel.IsMyTurn);
        }


        void HandleBattleTurnChange(bool wasMyTurn, bool isNowMyTurn)
        {
            // Only the new turn owner matters; wasMyTurn is not used.
            NotifyTurn(isNowMyTurn);
        }


        /// <summary>
        /// Shared by the turn-change and status-command paths. For example, isMyTurn true gives
        /// ItsPlayerTurn and false gives ItsOpponentTurn; nothing else is set on the model.
        /// </summary>
        void NotifyTurn(bool isMyTurn)
        {
            OneBattleNotificationModel        notificationModel   
                = ScriptableObject.CreateInstance<OneBattleNotificationModel>();
            MyAssert.IsNotNull(notificationModel, 
                "BattleNotificationsController, NotifyTurn, notificationModel");
            notificationModel.Type          = isMyTurn ? CustomBattleNotificationTypes.ItsPlayerTurn : CustomBattleNotificationTypes.ItsOpponentTurn;
            
            if (view != null)
            {
                view.ShowInstantNotification(notificationModel);
            }
        }


        /// <summary>
        /// Filters and maps a server notification to the view's types; most branches that return
        /// show nothing.
        /// </summary>
        void HandleInstantNotificationFromServer(InstantNotificationData notificationData)
        {
            // The view check comes before the assert on notificationData, so a null payload
            // arriving with no view returns silently.
            if (view == null)
            {
                return;
            }
            
            MyAssert.IsNotNull(notificationData, 
                "BattleNotificationsController, HandleInstantNotificationFromServer, notificationData");
            
            // First pass drops notifications by type alone before the invoker and target are
            // looked up.
            switch (notificationData.Type)
            {
                case InstantNotificationTypes.Cure:
                {
                    // Zero-value Cure and StopTimeWarning notices are not shown.
                    if (notificationData.Value == 0)
                    {
                        return;
                    }

                    break;
                }
                // A nonzero StopTimeWarning has no case in the second switch, so it reaches the
                // default branch and keeps its server type.
                case InstantNotificationTypes.StopTimeWarning:
                {
                    if (notificationData.Value == 0)
                    {
                        return;
                    }

                    break;
                }
                // ignoreable notifications
                case InstantNotificationTypes.Poison:
                // Types listed here never reach the model creation below, so no ScriptableObject
                // is created for them.
                case InstantNotificationTypes.Epidemy:
                case InstantNotificationTypes.StopTimeWarningCancel:
                case InstantNotificationTypes.FieldEventStarted:
                case InstantNotificationTypes.FieldEventEnded:
                case InstantNotificationTypes.DamageMultiplierStarted:
                case InstantNotificationTypes.DamageMultiplierEnded:
                    return;
            }
            
            
            // The Value is copied unchanged for every type that gets this far, including the
            // FullEnd copy made for End.
            OneBattleNotificationModel        notificationModel   
                = ScriptableObject.CreateInstance<OneBattleNotificationModel>();
            MyAssert.IsNotNull(notificationModel, 
                "BattleNotificationsController, HandleInstantNotificationFromServer, notificationModel");
            notificationModel.Value         = notificationData.Value;
            
            // Zero user id means no invoker; Invoker then keeps its default.
            if (notificationData.UserOneId != 0)
            {
                MyAssert.IsNotNull(allBattleParticipantsModel, 
                    "BattleNotificationsController, HandleInstantNotificationFromServer, allBattleParticipantsModel");
                // The role returned here (CurrentPlayer, CurrentOpponent or another value) is what
                // the later switches use to decide on the final type.
                notificationModel.Invoker   = allBattleParticipantsModel.GetParticipantType(notificationData.UserOneId);
            }
            
            // Target follows the same zero rule, so an ApplyDamage notice with no second id keeps
            // the default Target and falls to the default branch below.
            if (notificationData.UserTwoId != 0)
            {
                MyAssert.IsNotNull(allBattleParticipantsModel, 
                    "BattleNotificationsController, HandleInstantNotificationFromServer, allBattleParticipantsModel 2");
                notificationModel.Target    = allBattleParticipantsModel.GetParticipantType(notificationData.UserTwoId);
            }
            
            switch (notificationData.Type)
            {
                // Example: DirectDamage invoked by CurrentPlayer returns with nothing shown, while
                // the same notice invoked by CurrentOpponent is shown with its server type
                // unchanged.
                case InstantNotificationTypes.FieldEffect:
                case InstantNotificationTypes.DirectDamage:
                case InstantNotificationTypes.AreaDamage:
                {
                    // Effects and damage of these kinds are shown only when the opponent caused
                    // them.
                    if (notificationModel.Invoker != BattleParticipantTypes.CurrentOpponent)
                    {
                        return;
                    }
                    
                    notificationModel.Type  = notificationData.Type;
                    break;
                }
                // ApplyDamage has no invoker filter; only the target decides the type. For
                // example, a target of CurrentPlayer gives DamageToPlayer.
                case InstantNotificationTypes.ApplyDamage:
                {
                    // Damage to self or opponent gets its own type; other targets keep the server
                    // type.
                    switch (notificationModel.Target)
                    {
                        case BattleParticipantTypes.CurrentPlayer:
                            notificationModel.Type      = CustomBattleNotificationTypes.DamageToPlayer;
                            break;
                        case BattleParticipantTypes.CurrentOpponent:
                            notificationModel.Type      = CustomBattleNotificationTypes.DamageToOpponent;
                            break;
                        default:
                            notificationModel.Type      = notificationData.Type;
                            break;
                    }
                    break;
                }
                case InstantNotificationTypes.Burn:
                case InstantNotificationTypes.Weakness:
                {
                    // Types are named from the local player's side: a burn or weakness cast by
                    // self shows as the opponent's burn, one from the opponent as the player's
                    // own. Weakness shares the burn types.
                    switch (notificationModel.Invoker)
                    {
                        // Example: a Weakness whose invoker id resolves to CurrentPlayer is shown
                        // as OpponentBurn.
                        case BattleParticipantTypes.CurrentPlayer: 
                            notificationModel.Type      = CustomBattleNotificationTypes.OpponentBurn;
                            break;
                        case BattleParticipantTypes.CurrentOpponent:
                            notificationModel.Type      = CustomBattleNotificationTypes.MyBurn;
                            break;
                        default:
                            // With no known invoker nothing is shown.
                            return;
                    }

                    break;
                }
                // Only nonzero Cure values get here, because the first switch already dropped the
                // zero ones; the invoker is mapped the same way as for Burn.
                case InstantNotificationTypes.Cure:
                {
                    switch (notificationModel.Invoker)
                    {
                        case BattleParticipantTypes.CurrentPlayer: 
                            notificationModel.Type      = CustomBattleNotificationTypes.OpponentCure;
                            break;
                        case BattleParticipantTypes.CurrentOpponent:
                            notificationModel.Type      = CustomBattleNotificationTypes.MyCure;
                            break;
                        default:
                            return;
                    }
                    break;
                }
                // The FullEnd copy takes Invoker, Target and Value from the End model, so it must
                // be built after both ids have been resolved above.
                case InstantNotificationTypes.End:
                    // End produces two notices: a FullEnd copy first, then the End notice itself.
                    OneBattleNotificationModel      additionalNotification
                        = ScriptableObject.CreateInstance<OneBattleNotificationModel>();
                    MyAssert.IsNotNull(additionalNotification, 
                        "BattleNotificationsController, HandleInstantNotificationFromServer, additionalNotification");
                    additionalNotification.Type     = InstantNotificationTypes.FullEnd;
                    additionalNotification.Invoker  = notificationModel.Invoker;
                    additionalNotification.Target   = notificationModel.Target;
                    additionalNotification.Value    = notificationModel.Value;
                    // This call shows the FullEnd copy directly; the End notice itself is shown by
                    // the final call after the switch, which fixes the order as FullEnd first,
                    // then End.
                    view.ShowInstantNotification(additionalNotification);

                    notificationModel.Type          = notificationData.Type;
                    break;

                // All types without their own case keep the server type, including any type not
                // named in either switch.
                default:
                {
                    notificationModel.Type          = notificationData.Type;
                    break;
                }
            }

            // Every branch that breaks ends here, so each accepted notice is shown exactly once,
            // apart from the extra FullEnd shown for End.
            view.ShowInstantNotification(notificationModel);
        }
    }
}
