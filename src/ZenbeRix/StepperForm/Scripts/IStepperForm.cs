/*
 * Shows a titled form for a currency and passes the committed integer to onCommit.
 */
using System;

namespace ZenbeRix.StepperForm.Scripts
{
    public interface IStepperForm
    {
        void Show(string title, string currency, Action<int> onCommit);
    }
}
