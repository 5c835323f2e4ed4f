/*
 * Shows a dice slot as open or closed by swapping its sprite, tint and scale between two looks set
 * in the inspector. The base scale is captured once in OnFirstInit, so OnFirstInit must run before
 * SetOpen for the scale to be relative to the prefab's own size.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Faraway
{
    public class DiceSlotUi : PoolableUI
    {
#pragma warning disable 0649 // Field is never assigned

        [SerializeField] private Image _mainImageUi = null;
        [SerializeField] private Transform _scaleHandle = null;
        [SerializeField] private Sprite _openSprite = null;
        [SerializeField] private Color _openColor = Color.white;
        [SerializeField] private float _openScale = 1f;
        [SerializeField] private Sprite _closedSprite = null;
        [SerializeField] private Color _closedColor = Color.red;
        [SerializeField] private float _closedScale = 1f;

#pragma warning restore 0649 // Field assigned to null

        private Vector3 _originalScale = Vector3.one;

        public override void OnFirstInit()
        {
            base.OnFirstInit();
            _originalScale = _scaleHandle.localScale;
        }

        public void SetOpen(bool isOpen)
        {
            var sprite = _openSprite;
            var color = _openColor;
            var scale = _openScale;
            if (!isOpen)
            {
                sprite = _closedSprite;
                color = _closedColor;
                scale = _closedScale;
            }

            _mainImageUi.sprite = sprite;
            _mainImageUi.color = color;
            // Scaling from the stored original keeps repeated calls from compounding. For example,
            // an original scale of 2 with a closed scale of 0.5 always gives 1, however often
            // SetOpen(false) is called.
            _scaleHandle.localScale = _originalScale * scale;
        }
    }
}
