/*
 * Supplies map info computed locally, without any request. Each time the sibling
 * LocationController's id becomes positive, it sets the build time to Int32.MaxValue and the name
 * to that id left-padded with zeros to eight characters, then marks itself done. Deinitialize
 * disposes the subscription and resets the name to null and the build time to 0.
 */
using System;
using System.Text;
using UniRx;
using UnityEngine;

namespace VelroLix
{
    public class MapInfoMock : MonoBehaviour, IService, ILocationUtility, IMapInfoProvider
    {
        [SerializeField] private StringReactiveProperty _name = new StringReactiveProperty();
        [SerializeField] private IntReactiveProperty _buildTime = new IntReactiveProperty();
        private IDisposable _ct;

        public LocationUtilityState State { get; private set; }

        public StringReactiveProperty Name => _name;
        public IntReactiveProperty BuildTime => _buildTime;

        public void Initialize(Action onFinishCallback = null, params object[] arguments)
        {
            State = LocationUtilityState.WaitingForData;

            var idHolder = GetComponent<LocationController>();
            _ct = idHolder.Id
               .Where(id => id > 0)
               .Subscribe(id =>
                          {
                              _buildTime.Value = Int32.MaxValue;
                              var aString = new StringBuilder();

                              var s = id.ToString();
                              // For id 42, s is "42", diff is 6 and the name becomes "00000042";
                              // an id of eight or more digits gets no padding, since diff is then
                              // zero or negative and the loop does not run.
                              var diff = 8 - s.Length;
                              for (int i = 0; i < diff; i++)
                                  aString.Append('0');
                              aString.Append(id);

                              _name.Value = aString.ToString();
                              State = LocationUtilityState.Done;
                          });
        }

        public void Deinitialize(Action onFinishCallback = null, params object[] arguments)
        {
            _ct?.Dispose();
            State = LocationUtilityState.Disabled;
            Name.Value = null;
            BuildTime.Value = 0;
            _ct = null;
            onFinishCallback?.Invoke();
        }
    }
}
