/*
 * Shows the current Verboten card in the center with a small deck of upcoming cards beside it.
 * Each index change sends the old card off to be pooled, draws the next card from the deck, fills
 * it with that index's data and tops the deck back up.
 */
using TMPro;
using UnityEngine;

public class MainCardUi : MonoBehaviour {
    [SerializeField] VerbotenDisplayElement _element = default;
    [SerializeField] TextMeshProUGUI _cardCountTextUi = default;
    [SerializeField] Transform _cardParentHandle = default;
    string _cardCountFormatString = string.Empty;
    CardUi _activeCardUi;
    [SerializeField] Vector3 _cardExitOffset = Vector3.right;
    [SerializeField] Transform _cardCenterHandle = default;
    [SerializeField] CardStack _deckStack = default;
    int _cardsInDeck = 5;

    void Awake() {
        // The authored label text is kept as a format string with the card number as {0}.
        _cardCountFormatString = _cardCountTextUi.text;
        _element.OnEnableUpdated += OnEnableUpdated;
        _element.OnIndexUpdated += OnIndexUpdated;
        _element.OnInteractUpdated += OnInteractUpdated;
    }

    void OnEnableUpdated(bool isEnabled) {
        _deckStack.Clear();
        if (_activeCardUi != null) {
            UtilsGameObjects.Pool(_activeCardUi);
        }
        _activeCardUi = null;
    }

    void OnInteractUpdated(bool isInteractable) {
        if (!isInteractable) {
            DismissActive(false);
        }
    }

    void OnIndexUpdated(int index, bool instant) {
        DismissActive(instant);

        // Filling before taking ensures a card is there to draw; filling after restores the deck
        // size.
        FillDeck(index, instant);
        _activeCardUi = _deckStack.RemoveCard();
        if (_activeCardUi != null) {
            _activeCardUi.cachedTransform.SetParent(_cardParentHandle, true);
            _activeCardUi.SetData(FlowController.instance.verbotenFlow.GetCardData(index));
            _activeCardUi.cachedTransform.SetAsFirstSibling();
            _activeCardUi.SetPosition(_cardCenterHandle.position, true, 0, instant);
        }
        FillDeck(index, instant);

        _cardCountTextUi.text = string.Format(_cardCountFormatString, (index + 1));
    }

    void FillDeck(int index, bool instant) {
        // The deck shows at most five cards and never more than the cards left after the current
        // one.
        int expectedDeckCount = Mathf.Min(VerbotenFlow.MaxCardsPerRound - index - 1, _cardsInDeck);
        while (_deckStack.count < expectedDeckCount) {
            _deckStack.AddCard(instant);
        }
    }

    void DismissActive(bool instant) {
        if (_activeCardUi != null) {
            // Moves off by the exit offset, shrunk, and pools itself once it lands.
            _activeCardUi.SetPosition(_cardCenterHandle.position + _cardExitOffset, true, 0.66f, instant, true);
            _activeCardUi = null;
        }
    }
}
