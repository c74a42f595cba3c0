/*
 * Decodes two quadrature rotary encoders by polling four GPIO pin levels every 10 ms. It keeps two
 * counters and a flag for each that marks a change. CheckEncoders loops forever, so it blocks
 * whatever thread calls it. Force_EncoderValue_CHA and CHB take the same lock to set a counter
 * from outside. They also reset its previous value and clear its flag, so the forced value is not
 * reported as a change.
 */
using System.Threading;

namespace Zalvibex
{
    public class Encoders
    {
        #region Variables

        /// <summary>
        /// Pin levels from the last poll; comparing them with the current ones shows which pin of a
        /// pair changed.
        /// </summary>
        private bool QA1_Previous = false;
        private bool QA2_Previous = false;
        private bool QB1_Previous = false;
        private bool QB2_Previous = false;

        private bool QA1_Current = false;
        private bool QA2_Current = false;
        private bool QB1_Current = false;
        private bool QB2_Current = false;

        public int RotaryValueA = 0;
        public int RotaryValueB = 0;

        private int RotaryValueA_Previous = 0;
        private int RotaryValueB_Previous = 0;

        /// <summary>
        /// While true, steps that would raise the counter are dropped, but decrements still apply.
        /// </summary>
        private bool Limit_RotaryA = false;
        private bool Limit_RotaryB = false;

        /// <summary>
        /// Set when a poll moves the counter; the Force methods clear it.
        /// </summary>
        public bool RotaryValueChangedA;
        public bool RotaryValueChangedB;
        #endregion

        public void CheckEncoders() {
            while (true) {
                //Recup état des buffers
                QA1_Current = GPIO.GetPinLevel(138);
                QA2_Current = GPIO.GetPinLevel(127);
                QB1_Current = GPIO.GetPinLevel(140);
                QB2_Current = GPIO.GetPinLevel(133);

                // The counters change under the lock that Force_EncoderValue_CHA/CHB take.
                Monitor.Enter(this);

                // Encodeur A
                if (QA1_Current == QA2_Current) {
                    if ((!(QA2_Previous == QA2_Current)) && (QA1_Previous == QA1_Current) && (Limit_RotaryA == false)) {
                        RotaryValueA += 1;
                    } else {
                        if ((QA2_Previous == QA2_Current) && (!(QA1_Previous == QA1_Current))) {
                            RotaryValueA -= 1;
                        }
                    }
                }
                // Si les buffers sont à l'envers 
                else {
                    if ((!(QA2_Previous == QA2_Current)) && (QA1_Previous == QA1_Current)) {
                        RotaryValueA -= 1;

                    } else if ((QA2_Previous == QA2_Current) && (!(QA1_Previous == QA1_Current)) && (Limit_RotaryA == false)) {
                        RotaryValueA += 1;
                    }
                }

                // Encodeur B
                if (QB1_Current == QB2_Current) {
                    if ((!(QB2_Previous == QB2_Current)) && (QB1_Previous == QB1_Current) && (Limit_RotaryB == false)) {
                        RotaryValueB += 1;
                    } else if ((QB2_Previous == QB2_Current) && (!(QB1_Previous == QB1_Current))) {
                        RotaryValueB -= 1;
                    }
                }
                // Si les buffers sont à l'envers 
                else {
                    if ((!(QB2_Previous == QB2_Current)) && (QB1_Previous == QB1_Current)) {
                        RotaryValueB -= 1;

                    } else if ((QB2_Previous == QB2_Current) && (!(QB1_Previous == QB1_Current)) && (Limit_RotaryB == false)) {
                        RotaryValueB += 1;
                    }
                }
                QA1_Previous = QA1_Current;
                QA2_Previous = QA2_Current;

                QB1_Previous = QB1_Current;
                QB2_Previous = QB2_Current;
                // The flag is set before the clamp below, so a step down from 0 to -1 sets it even
                // though the counter goes back to 0.
                if (RotaryValueA_Previous != RotaryValueA) {
                    RotaryValueChangedA = true;
                }
                if (RotaryValueB_Previous != RotaryValueB) {
                    RotaryValueChangedB = true;
                }

                // Counters are clamped at zero after each poll, including a negative value set by
                // a Force method.
                if (RotaryValueA < 0) {
                    RotaryValueA = 0;
                }
                if (RotaryValueB < 0) {
                    RotaryValueB = 0;
                }

                RotaryValueA_Previous = RotaryValueA;
                RotaryValueB_Previous = RotaryValueB;
                Monitor.Exit(this);

                Thread.Sleep(10);
            }
        }


        public void Force_EncoderValue_CHA(int Value) {

            lock (this) {
                RotaryValueA = Value;
                RotaryValueA_Previous = Value;
                RotaryValueChangedA = false;
            }
        }

        public void Force_EncoderValue_CHB(int Value) {

            lock (this) {
                RotaryValueB = Value;
                RotaryValueB_Previous = Value;
                RotaryValueChangedB = false;
            }
        }

    }
}
