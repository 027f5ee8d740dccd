/*
 * Holds small Unity helpers for a UI layer. Two awaitable loaders fetch bytes, one from a URL
 * through a UniRx request and one from a file on a worker thread, and their awaiters poll every
 * frame until the loader has stored a result or an error. A drag-and-drop manager moves a graphic
 * under the cursor and tells the receiver under it about hover, leave and drop, next to a
 * press-and-move trigger and a callback-ended yield instruction. A modal fades its background in
 * before handing out its content root and fades out before closing itself through the UI manager,
 * while IMGUI number fields filter typed characters and keep their text in GUI state objects.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using DG.Tweening;
using Prividex.Code.Common.Interfaces.UI;
using Prividex.Code.Modules.UI.Management.Abstractions;
using UniRx;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

namespace VelroLix
{
	public sealed class BytesUrlLoader : IAwaitable<byte[]>
	{
		private byte[] _result;

		private Exception _error;

		/// <summary>
		/// The request starts as soon as the loader is built, not when it is awaited; success
		/// stores the response Data, failure logs and stores the exception, and the awaiter reads
		/// whichever field is set.
		/// </summary>
		public BytesUrlLoader(string url) =>
			url.GetRequest().Subscribe(wr => { _result = wr.Data; },
				e =>
				{
					Debug.LogError($"network error: {e}");
					_error = e;
				});

		public IAwaiter<byte[]> GetAwaiter() => new Awaiter(this);

		public sealed class Awaiter : IAwaiter<byte[]>
		{
			private readonly BytesUrlLoader _parent;

			private Action _continuation;

			private IDisposable _ct;

			public bool IsCompleted => _parent._result != null || _parent._error != null;

			public Awaiter(BytesUrlLoader parent) => _parent = parent;

			/// <summary>
			/// Rethrows the stored exception object itself, so a failed request surfaces at the
			/// await.
			/// </summary>
			public byte[] GetResult()
			{
				if (_parent._error != null)
					throw _parent._error;
				return _parent._result;
			}

			/// <summary>
			/// If the loader is already done the continuation runs at once; otherwise a per-frame
			/// subscription checks IsCompleted and fires the continuation on the first frame it
			/// turns true.
			/// </summary>
			public void OnCompleted(Action continuation)
			{
				_continuation = continuation;

				if (IsCompleted)
					onComplete();
				else
					_ct = Observable.EveryUpdate().Subscribe(_ =>
					{
						if (IsCompleted)
						{
							// Disposing before invoking stops a later frame's tick from running
							// the same continuation a second time.
							_ct?.Dispose();
							onComplete();
						}
					});
			}

			private void onComplete()
			{
				_continuation?.Invoke();
			}
		}
	}

	public sealed class BytesFileLoader : IAwaitable<byte[]>
	{
		private byte[] _result;

		private Exception _error;

		/// <summary>
		/// The read runs on the thread pool and every exception is caught into _error, so a missing
		/// file reaches the caller through GetResult rather than through the Task.
		/// </summary>
		public BytesFileLoader(string path) =>
			Task.Run(() =>
			{
				try { _result = File.ReadAllBytes(path); }
				catch (Exception e) { _error = e; }
			});

		public IAwaiter<byte[]> GetAwaiter() => new Awaiter(this);

		public sealed class Awaiter : IAwaiter<byte[]>
		{
			private readonly BytesFileLoader _parent;

			private Action _continuation;

			private IDisposable _ct;

			/// <summary>
			/// The fields are written on the worker thread and read here from the main-thread frame
			/// poll.
			/// </summary>
			public bool IsCompleted => _parent._result != null || _parent._error != null;

			public Awaiter(BytesFileLoader parent) => _parent = parent;

			public byte[] GetResult()
			{
				if (_parent._error != null)
					throw _parent._error;
				return _parent._result;
			}

			public void OnCompleted(Action continuation)
			{
				_continuation = continuation;

				if (IsCompleted)
					onComplete();
				else
					_ct = Observable.EveryUpdate().Subscribe(_ =>
					{
						if (IsCompleted)
						{
							_ct?.Dispose();
							onComplete();
						}
					});
			}

			/// <summary>
			/// This awaiter runs the continuation inline, from OnCompleted or from the per-frame
			/// poll, the way the URL loader's is.
			/// </summary>
			private void onComplete() => _continuation?.Invoke();
		}
	}

	/// <summary>
	/// A coroutine yields this and stays suspended until Callback is invoked; each read of Callback
	/// builds a new delegate, but all clear the same flag, and nothing sets it back, so one
	/// instance serves one wait.
	/// </summary>
	public class CallbackYieldInstruction : CustomYieldInstruction
	{
		public override bool keepWaiting => _keepWaiting;

		public Action Callback => () => _keepWaiting = false;

		private bool _keepWaiting = true;
	}

	public class DragEventTrigger : FastUpdatableMonoBehaviour, IPointerDownHandler, IPointerUpHandler
	{
		[SerializeField]
		private UnityEvent _onTrigger = new UnityEvent();

		private Vector2 _position;

		private bool _isDown;

		/// <summary>
		/// Fires once per press when the pointer moves more than 2 screen pixels from where it went
		/// down; e.g. down at (100,100), (101,101) is about 1.41 away and does nothing, (103,100)
		/// is 3 away and fires, then _isDown is cleared so further movement waits for the next
		/// press.
		/// </summary>
		protected override void FastUpdate()
		{
			if (_isDown)
			{
				if (Vector2.Distance(Input.mousePosition, _position) > 2f)
				{
					_onTrigger.Invoke();
					_isDown = false;
				}
			}
		}

		public void OnPointerDown(PointerEventData eventData)
		{
			_isDown = true;
			_position = Input.mousePosition;
		}

		public void OnPointerUp(PointerEventData eventData)
		{
			_isDown = false;
		}
	}

	public class DragNDropManager : FastUpdatableMonoBehaviour
	{
		/// <summary>
		/// Places the dragged graphic 20 units right of and 20 below the cursor point in canvas
		/// world space.
		/// </summary>
		private readonly Vector3 DefaultOffset = new Vector3(20f, -20f, 0f);

		[SerializeField]
		private RectTransform _draggedGraphicLayer;

		private Canvas _parentCanvas;

		private RectTransform _currentDraggable;

		private Vector3 _currentOffset;

		private object _currentPackage;

		private Action<RectTransform> _currentDestroyDraggableAction;

		private List<IDragNDropReciever> _draggedOver = new List<IDragNDropReciever>();

		public bool IsDragging => _currentDraggable != null;

		/// <summary>
		/// Starts a drag, resets offset, package and destroy action to their defaults, reparents
		/// the graphic under the drag layer and snaps it to the cursor; it returns this so the
		/// setters can be chained, and their values apply from the next frame.
		/// </summary>
		public DragNDropManager DragMe(RectTransform graphic, bool setTransformLocalDefaults = true)
		{
			_currentDraggable = graphic;
			_currentOffset = DefaultOffset;
			_currentPackage = null;
			// Default teardown unparents the graphic before destroying its GameObject.
			_currentDestroyDraggableAction = tr =>
			{
				tr.SetParent(null);
				Destroy(tr.gameObject);
			};
			_currentDraggable.PutUnder(_draggedGraphicLayer, setTransformLocalDefaults);
			setUnderTheMouse();
			return this;
		}

		public DragNDropManager SetOffset(Vector3 offset)
		{
			_currentOffset = offset;
			return this;
		}

		public DragNDropManager SetPackage(object package)
		{
			_currentPackage = package;
			return this;
		}

		public DragNDropManager SetDestroyDraggableAction(Action<RectTransform> action)
		{
			_currentDestroyDraggableAction = action;
			return this;
		}

		private void Start()
		{
			// setUnderTheMouse converts through this canvas, so the drag relies on it being set
			// here.
			_parentCanvas = _draggedGraphicLayer.GetComponentInParent<Canvas>();
		}

		/// <summary>
		/// Each frame follows the cursor, then treats a released left button as the end of the drag
		/// and asks the canvas for a receiver under the pointer.
		/// </summary>
		protected override void FastUpdate()
		{
			if (_currentDraggable == null)
				return;
			setUnderTheMouse();
			bool finished = !Input.GetMouseButton(0);
			var reciever = _parentCanvas.GetFocusedObjectOfType<IDragNDropReciever>();

			if (reciever != null)
			{
				if (finished)
				{
					reciever.OnDrop(_currentDraggable, _currentPackage);
					invokeStopDragging();
					invokeDestroy();
				}
				else
				{
					// A new receiver first makes all earlier ones get OnStopDraggingOver, so the
					// list holds at most one receiver at a time.
					if (!_draggedOver.Contains(reciever))
					{
						if (_draggedOver.Count > 0)
							invokeStopDragging();
						_draggedOver.Add(reciever);
					}

					reciever.OnDraggingOver(_currentDraggable, _currentPackage);
				}
			}
			else
			{
				// Released over nothing, only the destroy action runs; still dragging over
				// nothing, any hovered receiver is told the drag left and the list empties.
				if (finished)
					invokeDestroy();
				else
					invokeStopDragging();
			}
		}

		private void setUnderTheMouse()
		{
			Vector2 localPoint;
			// worldCamera is passed so the conversion works for camera-space canvases; the local
			// point is then turned back into world space and offset.
			RectTransformUtility.ScreenPointToLocalPointInRectangle(
				_parentCanvas.transform as RectTransform, Input.mousePosition,
				_parentCanvas.worldCamera, out localPoint);
			_currentDraggable.position = _parentCanvas.transform.TransformPoint(localPoint) + _currentOffset;
		}

		private void invokeStopDragging()
		{
			for (int i = 0; i < _draggedOver.Count; i++)
				_draggedOver[i].OnStopDraggingOver(_currentDraggable, _currentPackage);
			_draggedOver.Clear();
		}

		/// <summary>
		/// Clearing _currentDraggable makes IsDragging false and makes FastUpdate return early
		/// until the next DragMe.
		/// </summary>
		private void invokeDestroy()
		{
			_currentDestroyDraggableAction?.Invoke(_currentDraggable);
			_currentDraggable = null;
			_currentOffset = default(Vector3);
			_currentDestroyDraggableAction = null;
			_currentPackage = null;
		}
	}

	public abstract class EditorBuildSimulatedScriptableObject : ScriptableObject
	{
		public virtual void Awake()
		{ }
	}

	public class EditorBuildSimulation : MonoBehaviour
	{ }

	public class EnumFlagsAttribute : PropertyAttribute
	{ }

	public class FadingModalView : MonoBehaviour, ICloseCallUiResponder
	{
		public event Action OnClosed;

		[SerializeField]
		private ConvergenceConnectorValue _convergence;

		[SerializeField]
		private Image _fadingBg;

		[SerializeField]
		private RectTransform _contentRoot;

		[SerializeField]
		private float _fadingTime = 1f;

		[SerializeField]
		private float _fadingAlpha = 0.25f;

		private Action<Transform> _onFadeIn;

		private Action _onHide;

		private Action _onClosed;


		/// <summary>
		/// Starts the background fully transparent so Show fades it up from zero.
		/// </summary>
		private void Start()
		{
			var color = _fadingBg.color;
			color.a = 0f;
			_fadingBg.color = color;
		}

		/// <summary>
		/// Stores the three callbacks and fades the background to _fadingAlpha over _fadingTime, by
		/// default 0.25 over 1 second; only after the tween completes is the content root handed to
		/// onFadeIn.
		/// </summary>
		public void Show(Action<Transform> onFadeIn, Action onHide, Action onClosed)
		{
			_onFadeIn = onFadeIn;
			_onHide = onHide;
			_onClosed = onClosed;
			_fadingBg.DOFade(_fadingAlpha, _fadingTime).OnComplete(this.onFadeIn);
		}

		private void onFadeIn()
		{
			_onFadeIn?.Invoke(_contentRoot);
		}

		/// <summary>
		/// onHide runs before the fade-out starts; the view is closed and onClosed runs only once
		/// the background reaches zero alpha.
		/// </summary>
		public void Hide()
		{
			_onHide?.Invoke();
			_fadingBg.DOFade(0f, _fadingTime).OnComplete(onFadeOut);
		}

		private void onFadeOut()
		{
			// The UI manager is looked up through the serialized convergence value at close time.
			var uiManager = _convergence.Value.Ask<IUiManager>();
			uiManager.CloseUiInstance(gameObject);
			_onClosed?.Invoke();
		}

		/// <summary>
		/// Only raises OnClosed; it neither fades nor closes the view.
		/// </summary>
		public void RespondToCloseCall()
		{
			OnClosed?.Invoke();
		}
	}

	// This class contains a utility function that helps us plot floats and int
	// instead of simple strings. The typed text is kept as long as it still
	// parses to the passed value, so if the previous string was "5." then the
	// "." will not be lost.
	public static class NumField
	{
		/// <summary>
		/// Example: with value 7, typing "1a2" filters to "12" and returns 12; typing just "-"
		/// fails to parse, so 7 is returned while "-" stays in the field.
		/// </summary>
		public static int Int(string label, int value)
		{
			GUILayout.BeginHorizontal();
			GUILayout.Label(label);

			// This is our refef" magic. Instead of using an extra variable to
			// hold the state of our editor field, we are using the GUIUtlitiy
			// StateObject. This method allows Unity to store some data
			// that is linked to a GUI.control, so (from the docs) the data can
			// bee stored and retrieved similarly to Unity's own IMGUI controls
			// (e.g. the state of a folbble section in the inspencoil)
			int controlId = GUIUtility.GetControlID(FocusType.Passive);
			NumFieldState state =
				(NumFieldState) GUIUtility.GetStateObject(typeof(NumFieldState),
					controlId);

			// The stored text is replaced only when it parses to a number other than value, so
			// outside changes show up while an unparseable partial entry such as "-" survives.
			if (state.Text == null)
				state.Text = value.ToString();
			else
			{
				int previous;
				if (int.TryParse(state.Text, out previous) && previous != value)
					state.Text = value.ToString();
			}

			string text = GUILayout.TextField(state.Text);

			// In this part we validate the keypresses and if the are in the accepted
			// character range we keep the change, otherwise we simply ignore
			// the buffer.
			for (int i = 0; i < text.Length; i++)
			{
				char c = text[i];

				switch (c)
				{
					case '0':
					case '1':
					case '2':
					case '3':
					case '4':
					case '5':
					case '6':
					case '7':
					case '8':
					case '9':
					case '-':

						state.SB.Append(c);
						break;
					default:
						continue;
				}
			}

			text = state.SB.ToString();
			// The builder is reused per control, so it is cleared after each call to start the
			// next one empty.
			state.SB.Clear();
			int result = value;
			int typed;
			if (int.TryParse(text, out typed))
				result = typed;
			state.Text = text;
			GUILayout.EndHorizontal();
			return result;
		}

		/// <summary>
		/// Uses the invariant culture both to format and to parse, so '.' is the decimal separator
		/// whatever the system locale.
		/// </summary>
		public static float Float(string label, float value)
		{
			GUILayout.BeginHorizontal();
			GUILayout.Label(label);
			int controlId = GUIUtility.GetControlID(FocusType.Passive);
			NumFieldState state =
				(NumFieldState) GUIUtility.GetStateObject(typeof(NumFieldState),
					controlId);

			if (state.Text == null)
				state.Text = value.ToString(CultureInfo.InvariantCulture);
			else
			{
				float previous;
				if (float.TryParse(state.Text, NumberStyles.Float, CultureInfo.InvariantCulture, out previous) &&
				    previous != value)
					state.Text = value.ToString(CultureInfo.InvariantCulture);
			}

			string text = GUILayout.TextField(state.Text);

			// In this part we validate the keypresses and if the are in the accepted
			// character range we keep the change, otherwise we simply ignore
			// the buffer.
			for (int i = 0; i < text.Length; i++)
			{
				char c = text[i];

				switch (c)
				{
					case '.':
					case '0':
					case '1':
					case '2':
					case '3':
					case '4':
					case '5':
					case '6':
					case '7':
					case '8':
					case '9':
					case '-':

						state.SB.Append(c);
						break;
					default:
						continue;
				}
			}

			text = state.SB.ToString();
			state.SB.Clear();
			float result = value;
			float typed;
			if (float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out typed))
				result = typed;
			state.Text = text;
			GUILayout.EndHorizontal();
			return result;
		}
	}

	/// <summary>
	/// Per-control state that GUIUtility keeps between IMGUI passes: Text is the string last shown,
	/// SB a scratch buffer for filtering.
	/// </summary>
	public class NumFieldState
	{
		public string Text;

		public StringBuilder SB = new StringBuilder();
	}

	/// <summary>
	/// Base editor whose OnInspectorGUI draws nothing unless a subclass overrides it.
	/// </summary>
	public abstract class InGameEditor : IInGameEditor
	{
		public virtual void OnInspectorGUI()
		{ }
	}

	[Serializable]
	public class IInGameEditorInterfaceContainer : IUnifiedContainer<IInGameEditor>
	{ }

	public class Inspector : MonoBehaviour
	{
		[SerializeField]
		private RectValue _inspectorArea;

		[SerializeField]
		private IInGameEditorValue _editor;

		[SerializeField]
		private Font _font;

		private IInGameEditor _currentFramesEditor;

		private void Start()
		{
			_currentFramesEditor = _editor.Value;
		}

		private void Update()
		{
			// Rereads the editor every frame so a swapped editor is drawn from the next OnGUI on.
			_currentFramesEditor = _editor.Value;
		}

		private void OnGUI()
		{
			if (_editor.Value == null)
				return;

			// Sets the skin font and confines the editor's layout to the serialized rect; the null
			// check reads _editor.Value directly, not the cached editor.
			GUI.skin.font = _font;
			GUILayout.BeginArea(_inspectorArea.Value);
			_currentFramesEditor.OnInspectorGUI();
			GUILayout.EndArea();
		}
	}

	[Serializable]
	public class ServiceContainer : IUnifiedContainer<IService>
	{ }

	[Serializable]
	public class SingleResponsibilityServiceContainer : IUnifiedContainer<ISingleResponsibilityService>
	{ }

	[Serializable]
	public class StatefulPublisherInterfaceContainer : IUnifiedContainer<IStatefulPublisherInterface>
	{ }
}
