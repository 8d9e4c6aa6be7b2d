/*
 * Sets up a boss pigeon by turning on a mix of its Escaper, EggsLayer and Jumper components,
 * chosen by a numeric boss ID, and then speeding up their timings by a difficulty factor. The
 * three components are looked up in Awake, so SetBossBahavior has to run after Awake, and all
 * three must sit on the same GameObject.
 */
using UnityEngine;

namespace Assets.Game.Scripts.Entities
{
    public class Boss : MonoBehaviour
    {
        private Escaper _escaper;
        private EggsLayer _eggsLayer;
        private Jumper _jumper;
        
        private void Awake()
        {
            _escaper = GetComponent<Escaper>();
            _eggsLayer = GetComponent<EggsLayer>();
            _jumper = GetComponent<Jumper>();
        }

        public void SetBossBahavior(int bossID, float difficulty = 0f)
        {
            // The divisor is 1 + difficulty, so the default 0 gives a divisor of 1 and leaves the
            // timings as they are; difficulty 0.5 turns a StayTime of 2 into about 1.33.
            difficulty++;

            // Everything is switched off first, so an ID outside 1 to 5 leaves all three
            // behaviours disabled.
            _escaper.enabled = false;
            _eggsLayer.enabled = false;
            _jumper.enabled = false;
            
            switch (bossID)
            {
                case 1:
                    _escaper.enabled = true;
                    break;
                case 2:
                    _eggsLayer.enabled = true;
                    _escaper.enabled = true;
                    break;
                case 3:
                    _jumper.enabled = true;
                    _escaper.enabled = true;
                    break;
                case 4:
                    _escaper.enabled = true;
                    _eggsLayer.enabled = true;

                    break;
                case 5:
                    _escaper.enabled = true;
                    _eggsLayer.enabled = true;
                    _jumper.enabled = true;
                    break;
                
            }

            // The scaling touches every component, enabled or not, and divides the current values,
            // so a second call compounds the speed-up.
            _escaper.StayTime /= difficulty;
            _eggsLayer.LayEvery /= difficulty;
            _jumper.TimeBetweenJumps /= difficulty;
            // Size grows as 13 × (1 + difficulty) and is capped at 25: difficulty 0 gives 13, and
            // difficulty 1 gives 26, which is capped to 25.
            _jumper.BubbleSize = Mathf.Min(25, 13 * (difficulty));
        }
    }
}
