/*
 * Carries progress data with an event: a total step count, the current step and an info string,
 * each readable and writable through a plain property with no checks. The constructor sets the
 * info text to an empty string, so a handler reading info before it is set gets "" rather than
 * null. Both step counts start at zero, and nothing stops currentStep from going past totalStep.
 */
using System;

namespace BRANOVO
{
    public class CustomEventArgs : EventArgs
    {
        private int _totalStep;

        private int _currentStep;

        private string _info;

        public CustomEventArgs()
        {
            _info = "";
        }

        public int totalStep
        {
            get
            {
                return _totalStep;
            }
            set
            {
                _totalStep = value;
            }
        }

        public int currentStep
        {
            get
            {
                return _currentStep;
            }
            set
            {
                _currentStep = value;
            }
        }

        public string info
        {
            get
            {
                return _info;
            }
            set
            {
                _info = value;
            }
        }
    }
}
