/*
 * Carries the calorie value at which a calorie reward animation starts, fixed at construction, as
 * the payload of the controller's start event.
 */
using System;

namespace Renridor.CardioGX.UI.Controls.FlashAnimations
{
    public class KCalAnimationStartedEventArgs : EventArgs
    {
        private long animationValue;

        public KCalAnimationStartedEventArgs(long animationValue)
        {
            this.animationValue = animationValue;
        }

        public long AnimationValue
        {
            get
            {
                return animationValue;
            }
        }
    }
}
