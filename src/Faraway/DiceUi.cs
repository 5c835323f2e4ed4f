/*
 * Draws a die face by switching on a subset of shared dot objects; six inspector arrays list which
 * dot indices each face from 1 to 6 uses. It can also show a hidden mystery face and a colored
 * match marker. Cache builds the face lookup lazily, so SetFace works even before OnFirstInit has
 * run. The match marker is hidden on the first cache and whenever the die returns to its pool.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Faraway
{
    public class DiceUi : PoolableUI
    {
#pragma warning disable 0649 // Field is never assigned

        [SerializeField] private GameObject _defaultEnableHandle = null;
        [SerializeField] private GameObject _mysteryEnableHandle = null;

        [SerializeField] private GameObject[] _dotEnableHandles = null;
        [Space, SerializeField] private int[] _one = null;
        [SerializeField] private int[] _two = null;
        [SerializeField] private int[] _three = null;
        [SerializeField] private int[] _four = null;
        [SerializeField] private int[] _five = null;
        [SerializeField] private int[] _six = null;

#pragma warning restore 0649 // Field assigned to null

        private List<int[]> _dots = null;
        /// <summary>
        /// Last face passed to SetFace. It stays 0 until then, so a MarkMatch call before any
        /// SetFace matches only a dieValue of 0.
        /// </summary>
        private int _faceValue = 0;

        [Space, SerializeField] private GameObject _matchEnableHandle = null;
        [SerializeField] private Image _matchImageUi = null;
        [SerializeField] private Color _matchColor = Color.clear;
        [SerializeField] private Color _mismatchColor = Color.gray;

        public override void OnFirstInit()
        {
            base.OnFirstInit();
            Cache();
        }

        private void Cache()
        {
            if (_dots == null)
            {
#pragma warning disable 0618 // Type is obsolete
                _dots = new List<int[]>() { _one, _two, _three, _four, _five, _six };
#pragma warning restore 0618 // Type is obsolete
                _matchEnableHandle.SetActive(false);
            }
        }

        public void SetHidden(bool isHidden)
        {
            _defaultEnableHandle.SetActive(!isHidden);
            _mysteryEnableHandle.SetActive(isHidden);
        }

        public void SetFace(int face)
        {
            _faceValue = face;
            SetHidden(false);

            //clear out all
            for (int i = 0; i < _dotEnableHandles.Length; i++)
            { _dotEnableHandles[i].SetActive(false); }

            //set new display
            Cache();
            // Faces are 1-based: face 3 reads _dots[2], the _three array, and each entry there is
            // an index into _dotEnableHandles.
            var list = _dots[_faceValue - 1];

            for (int i = 0; i < list.Length; i++)
            {
                var index = list[i];
                _dotEnableHandles[index].SetActive(true);
            }
        }

        public override void OnPooled()
        {
            base.OnPooled();
            _matchEnableHandle.SetActive(false);
        }

        //return true / false for match/mismatch
        public bool MarkMatch(int dieValue)
        {
            var returnValue = false;
            // A face of 1 acts as a wildcard and matches any die value. For example, face 4
            // matches only 4, while face 1 matches 2 as well.
            if (dieValue == _faceValue || _faceValue == 1)
            { returnValue = true; }

            var useColor = _matchColor;
            if (!returnValue)
            { useColor = _mismatchColor; }

            //shaded sprite glow to say matching/not matching/invalid couplet
            _matchEnableHandle.SetActive(true);
            _matchImageUi.color = useColor;
            return returnValue; 
        }
    }
}
