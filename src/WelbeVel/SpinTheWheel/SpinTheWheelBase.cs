/*
 * Keeps a spin count, grants one free spin a day and picks a weighted prize, storing all of this
 * state in SecurePlayerPrefs. Awake loads the saved state, then checks for the daily spin right
 * away and every 100 seconds after that. GetGenerateItem fixes one pending prize and keeps it
 * across restarts until ItemClaimed clears it and uses up a spin. Each change to SpinCount
 * notifies OnSpinChanged listeners and saves.
 */
using UnityEngine;
using System.Collections.Generic;
using WelbeVel;
using DG.Tweening;
using System;
using WelbeVel.TimeTools;
using Random = UnityEngine.Random;

namespace WelbeVel.SpinTheWheel
{
    public class SpinTheWheelBase : MonoBehaviour
    {
        public Action OnSpinChanged;
        public WheelItemBase[] WheelItems;
        /// <summary>
        /// Load in Awake overwrites this value, so a fresh install starts from the default of 2
        /// read there.
        /// </summary>
        protected int _spinCount = 3;
        protected int _generateItem = -1;
        protected int _lastGenerateItem = -1;
        protected int _chancesOfWinningCurrentItem;
        protected long _NextFreeSpin;
        protected Tween _freeSpinUpdate;

        public virtual int SpinCount
        {
            get
            {
                return _spinCount;
            }
            set
            {
                _spinCount = value;
                SpinChanged();
            }
        }

        protected virtual void Awake()
        {
            TryToAddFreeDailySpin();
        }

        public virtual void TryToAddFreeDailySpin()
        {
            Load();
            // Guards against stacking a second repeating timer when this public method is called
            // again.
            if (!IsInvoking("TryToAddFreeDailySpinUpdate"))
            {
                InvokeRepeating("TryToAddFreeDailySpinUpdate", 0f, 100f);
            }

            TryToAddFreeDailySpinUpdate();
        }

        protected virtual void TryToAddFreeDailySpinUpdate()
        {
            // Ticks are 100-nanosecond units, and a negative difference means the deadline has
            // passed; with the stored default of 0, a first run grants a spin at once.
            if (_NextFreeSpin - TimeEvents.CurrentUTCTime.Ticks < 0)
            {
                // The deadline is a day after this check rather than after the old deadline, so
                // several missed days still add only one spin.
                _NextFreeSpin = TimeEvents.CurrentUTCTime.AddDays(1).Ticks;
                SpinCount++;
                Save();
            }
        }

        protected virtual int GetGenerateItem()
        {
            // A pending prize is returned unchanged, so reopening the game cannot reroll it.
            if (_generateItem >= 0)
            {
                return _generateItem;
            }

            // Each index is added once per unit of weight; weights 2 and 1 give [0, 0, 1], so item
            // 0 wins two draws in three.
            List<int> dicitionary = new List<int>();
            for (int j = 0; j < WheelItems.Length; j++)
            {
                WheelItemBase item = WheelItems[j];
                if (_lastGenerateItem == j)
                {
                    // A repeat of the last prize gets a third of its weight, rounded: 10 gives 3,
                    // 1 gives 0 and leaves the item out.
                    _chancesOfWinningCurrentItem = Mathf.RoundToInt(Mathf.Max(item.ChancesOfWinning / 3f, 0f));
                }
                else
                {
                    _chancesOfWinningCurrentItem = (int)item.ChancesOfWinning;
                }
                for (int i = 0; i < _chancesOfWinningCurrentItem; i++)
                {
                    dicitionary.Add(j);
                }
            }
            // With the last prize left out and no other weight, the last prize is drawn again; if
            // every weight is zero the list is empty and the indexing below throws.
            int range = Random.Range(0, dicitionary.Count);
            if (_generateItem != -1)
            {
                _lastGenerateItem = _generateItem;
            }
            _generateItem = dicitionary.Count == 0 && _lastGenerateItem >= 0 ? _lastGenerateItem : dicitionary[range];
            Save();
            return _generateItem;
        }

        protected virtual void ItemClaimed(int item)
        {
            // This index becomes the one whose weight is cut to a third on the next draw.
            _lastGenerateItem = item;
            SpinCount--;
            _generateItem = -1;
            Save();
        }

        protected virtual void SpinChanged()
        {
            if (OnSpinChanged != null)
            {
                OnSpinChanged();
            }
            Save();
        }

        protected virtual void Save()
        {
            SecurePlayerPrefs.SetInt("SpinTheWheel_LastGenerateItem", _lastGenerateItem);
            SecurePlayerPrefs.SetInt("SpinTheWheel_GenerateItem", _generateItem);
            SecurePlayerPrefs.SetInt("SpinTheWheel_ChancesOfWinningCurrentItem", _chancesOfWinningCurrentItem);
            SecurePlayerPrefs.SetInt("SpinTheWheel_SpinCount", _spinCount);
            // The tick count is stored as a string because it is a long and SetInt takes an int.
            SecurePlayerPrefs.SetString("SpinTheWheel_NextFreeSpin", _NextFreeSpin.ToString());
        }

        protected virtual void Load()
        {
            _lastGenerateItem = SecurePlayerPrefs.GetInt("SpinTheWheel_LastGenerateItem", -1);
            _generateItem = SecurePlayerPrefs.GetInt("SpinTheWheel_GenerateItem", -1);
            _chancesOfWinningCurrentItem = SecurePlayerPrefs.GetInt("SpinTheWheel_ChancesOfWinningCurrentItem", 0);
            _spinCount = SecurePlayerPrefs.GetInt("SpinTheWheel_SpinCount", 2);
            _NextFreeSpin = long.Parse(SecurePlayerPrefs.GetString("SpinTheWheel_NextFreeSpin", "0"));
        }
    }
}
