// Stand-in for UniRx: observables over the Unity UI components' events (Button clicks, Toggle changes).
using System;
using UnityEngine.UI;
using Rx = System.Reactive.Linq.Observable;

namespace UniRx
{
    public static class UnityUIComponentExtensions
    {
        public static IObservable<Unit> OnClickAsObservable(this Button button) => button.onClick.AsObservable();

        /// <summary>Sends the toggle's current isOn at once, then each change.</summary>
        public static IObservable<bool> OnValueChangedAsObservable(this Toggle toggle) => Rx.Create<bool>(observer =>
        {
            var changes = toggle.onValueChanged.AsObservable().Subscribe(observer);
            observer.OnNext(toggle.isOn);
            return changes;
        });
    }
}
