/*
 * A 2D actor view that plays a LoadableGraphic through a LoadableGraphicPlayer. It can be
 * initialized from raw bytes, from a ready graphic, or from a reactive property; the first and
 * last forward each graphic to the graphic overload. That overload copies actor data from client
 * info and registers this actor with its graphic and alpha in shared reactive dictionaries. Alpha
 * changes from the player keep the alpha dictionary current. act turns an animation value into a
 * scene name on the player.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UniRx;
using UnityEngine;

namespace VelroLix {
    public class LoadableGraphicPlayableActor : PlayableActor2DBase {
        [SerializeField]
        private LoadableGraphicPlayer _player;
        [SerializeField]
        private MainThreadTasksQueuer _mainThreadTasksQueuer;
        [SerializeField]
        private MyStopwatchValue _loadingTimeDiagnosticsStopwatch;
        [SerializeField]
        private IActorViewLoadableGraphicReactiveDictionaryValue _showedGraphics;
        [SerializeField]
        private IActorViewFloatReactiveDictionaryValue _showedGraphicsAlphas;
        [SerializeField]
        private IntValue _heroId;
        [SerializeField]
        private Transform _heroTriangleTransform;
        [SerializeField]
        private bool _debugAlpha;

        public MapClientInfoStruct Info;

        public override float DefaultAlpha { get; set; } = 1f;
        public override float Alpha => _player.Alpha;
        public override void SetAlpha(float alpha) {
            if(_debugAlpha) Debug.Log($"alpha = {alpha}");
            _player.SetAlpha(alpha);
        }

        private System.IDisposable _bytesCt, _deserializeGraphicCT;

        private float _size;
        public override float Size {
            get => _size;
            // Runs only on change, scaling the player and hero marker together and letting a scale
            // compensator adjust if one is attached.
            set {
                if(_size != value) {
                    _player.transform.localScale = Vector3.one * value;
                    if(GetComponent<GridObject2DScaleCompensator>() != null)
                        GetComponent<GridObject2DScaleCompensator>().CompensateScale();
                    _heroTriangleTransform.localScale = Vector3.one * value;
                    // Marker height rounds up 0.85 of the size: size 2 gives ceil(1.7) = 2, so the
                    // marker sits at (-3, 2, 0).
                    _heroTriangleTransform.localPosition = new Vector3(-3, Mathf.CeilToInt(value * 0.85f), 0);
                    _size = value;
                }
            }
        }

        public void Initialize(byte[] bytes, MapClientInfoStruct info) {
            // Only one deserialization runs at a time; calls made while one is pending are
            // ignored.
            if(_deserializeGraphicCT == null)
                _deserializeGraphicCT =
                    _mainThreadTasksQueuer.ScheduleTask<LoadableGraphic>(
                        () => LoadableGraphic.DeserializeCoroutine(bytes, _loadingTimeDiagnosticsStopwatch.Value, "Playable Actor", info.ToString())
                    ).Subscribe(lg => {
                        // The handle is cleared before forwarding so a later byte-based Initialize
                        // can start again; invalid graphics are dropped.
                        _deserializeGraphicCT?.Dispose();
                        _deserializeGraphicCT = null;
                        if(lg.IsValid)
                            Initialize(lg, info);
                    });
        }
        
        public void Initialize(LoadableGraphic lg, MapClientInfoStruct info) {
            // The graphic is assigned unless bit 30 of the id is set and the race is Npc or
            // PKillerNpc; the actor data below is copied either way.
            if((info.Id >> 30 & 1) != 1 || info.Race != ActorRace.Npc && info.Race != ActorRace.PKillerNpc) {
                _player.Graphic = lg;
                _player.enabled = true;
            }
            Id = info.Id;
            Level = info.Level;
            Name = info.Name;
            Race = info.Race;
            Gender = info.Gender;
            Art = info.Art;
            Info = info;
            // The marker shows only when this actor's id equals the hero id.
            _heroTriangleTransform.gameObject.SetActive(_heroId.Value == Id);
            // Registration happens once per actor and only with a non-null graphic; the alpha
            // entry is replaced by removing any old one first.
            if(lg != null && !_showedGraphics.Value.ContainsKey(this)) {
                _showedGraphics.Value.Add(this, lg);
                if(_showedGraphicsAlphas.Value.ContainsKey(this))
                    _showedGraphicsAlphas.Value.Remove(this);
                _showedGraphicsAlphas.Value.Add(this, Alpha);
            }
            _player.OnAlphaChanged += onGraphicAlphaChanged;
        }

        private void onGraphicAlphaChanged(float newAlpha) {
            // Remove-then-add overwrites the stored alpha for this actor.
            if(_showedGraphicsAlphas.Value.ContainsKey(this))
                _showedGraphicsAlphas.Value.Remove(this);
            _showedGraphicsAlphas.Value.Add(this, newAlpha);
        }

        public void Initialize(ReactiveProperty<LoadableGraphic> lgReactProp, MapClientInfoStruct info) {
            // Only the first call subscribes, and each emission reuses that call's info; later
            // calls only overwrite Info.
            if(_bytesCt == null)
                _bytesCt = lgReactProp.Subscribe(lg => {
                    Initialize(lg, info);
                });
            Info = info;
        }

        public void Deinitialize() {
            _bytesCt?.Dispose();
            _bytesCt = null;
            _deserializeGraphicCT?.Dispose();
            _deserializeGraphicCT = null;
            _player.enabled = false;
            _player.Graphic = null;
            // Releases both pending handles and the graphic, and drops this actor from the
            // shown-graphics dictionary.
            if(_showedGraphics.Value.ContainsKey(this))
                _showedGraphics.Value.Remove(this);
        }

        public override void act(PlayableActorsAnimation animation) {
            // Values without a case leave the scene null.
            string scene = null;
            switch(animation) {
                case PlayableActorsAnimation.BreathDownLeft: scene = "BREATH^DL"; break;
                case PlayableActorsAnimation.BreathDownRight: scene = "BREATH^DR"; break;
                case PlayableActorsAnimation.BreathLeft: scene = "BREATH^L"; break;
                case PlayableActorsAnimation.BreathRight: scene = "BREATH^R"; break;
                case PlayableActorsAnimation.BreathUpLeft: scene = "BREATH^UL"; break;
                case PlayableActorsAnimation.BreathUpRight: scene = "BREATH^UR"; break;
                case PlayableActorsAnimation.Idle1: scene = "IDLE1"; break;
                case PlayableActorsAnimation.Idle2: scene = "IDLE2"; break;
                case PlayableActorsAnimation.IdleBreath: scene = "IDLEBREATH"; break;
                case PlayableActorsAnimation.WalkDownLeft: scene = "MOVE^DL"; break;
                case PlayableActorsAnimation.WalkDownRight: scene = "MOVE^DR"; break;
                case PlayableActorsAnimation.WalkLeft: scene = "MOVE^L"; break;
                case PlayableActorsAnimation.WalkRight: scene = "MOVE^R"; break;
                case PlayableActorsAnimation.WalkUpLeft: scene = "MOVE^UL"; break;
                case PlayableActorsAnimation.WalkUpRight: scene = "MOVE^UR"; break;
            }
            // Assigning only on change leaves the running scene alone when the same animation is
            // requested every frame.
            if(_player.SceneName != scene)
                _player.SceneName = scene;
        }
    }
}
