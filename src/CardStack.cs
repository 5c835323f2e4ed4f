/*
 * Lays out a row of pooled cards along a direction from a target point, shrinking and shading them
 * by their place in the row. AddCard takes a card from the game screen, starts it offset from the
 * target and lets RefreshLayout animate every card to its slot; RemoveCard hands the card at index
 * 0 to the caller without pooling it.
 */
using System.Collections.Generic;
using UnityEngine;

public class CardStack : MonoBehaviour {
    [SerializeField] Transform _cardParentHandle = default;
    [SerializeField] Transform _cardTargetHandle = default;
    [SerializeField] Vector3 _direction = Vector3.down;
    [SerializeField] float _distancePerCard = 1f;
    [SerializeField] float _newCardDistance = 10f;
    [SerializeField] Vector2 _visualInterpRange = new Vector2(0.33f, 1f);
    [SerializeField] int _visualInterpMaxCount = 10;
    [SerializeField] bool _isCentered;
    [SerializeField] bool _isFirstTop = true;
    [SerializeField] bool _isAnchorFlipped = false;
    [SerializeField] bool _isFaceup = false;
    List<CardUi> _cards = new List<CardUi>();

    public int count { get { return _cards.Count; } }

    /// <summary>
    /// Returns the cards to the pool and forgets them.
    /// </summary>
    public void Clear() {
        UtilsGameObjects.Pool(_cards);
        _cards.Clear();
    }

    public CardUi AddCard(bool instant) {
        CardUi card = null;
        // Without the game screen no card is made and null is returned.
        ScreenUI_TabooGame taboo = ScreenManager.instance.GetScreen<ScreenUI_TabooGame>();
        if (taboo != null) {
            card = taboo.GetCard();
            card.cachedTransform.SetParent(_cardParentHandle, false);
            _cards.Add(card);

            float distance = _newCardDistance;
            if (_isAnchorFlipped) {
                distance *= -1;
            }
            Vector3 position = _cardTargetHandle.position + _direction * distance;
            // The new card snaps to its spawn point at full shade, then RefreshLayout gives it its
            // real goal.
            card.SetPosition(position, _isFaceup, _visualInterpRange.y, true);

            if (_isFirstTop) {
                // With _isFirstTop each new card becomes the first sibling, which the UI draws
                // beneath the older ones.
                card.cachedTransform.SetAsFirstSibling();
            } else {
                card.cachedTransform.SetAsLastSibling();
            }

            RefreshLayout(instant);
        }

        return card;
    }

    public CardUi RemoveCard() {
        CardUi card = null;
        if (_cards.Count > 0) {
            card = _cards[0];
            _cards.RemoveAt(0);
        }

        RefreshLayout(false);

        return card;
    }

    void RefreshLayout(bool instant) {
        for (int i = 0; i < _cards.Count; i++) {
            // With a max count of 10, card 0 gets 0, card 3 gets 0.33 and card 9 onward 1, so with
            // the default range they use visual values 0.33, about 0.55 and 1.
            float interp = Mathf.Clamp01(i / (_visualInterpMaxCount - 1.0f));

            Vector3 position = _cardTargetHandle.position;

            Vector3 cardOffset;
            float anchorIndex = i;
            if (_isAnchorFlipped) {
                // Flipping reverses the slots, so the card RemoveCard takes sits at the far end.
                anchorIndex = (_cards.Count - 1 - i);
            }
            if (_isCentered) {
                // Shifts by half the spread; with 4 cards the offsets become -1.5, -0.5, 0.5, 1.5,
                // symmetric about the target.
                anchorIndex -= (_cards.Count - 1)*0.5f;
            }
            cardOffset = _direction * _distancePerCard * anchorIndex;

            float visualInterp = Mathf.Lerp(_visualInterpRange.x, _visualInterpRange.y, interp);
            _cards[i].SetPosition(position + cardOffset, _isFaceup, visualInterp, instant);
        }
    }
}
