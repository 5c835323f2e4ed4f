/*
 * Writes an integer count and its description into two text fields.
 */
using UnityEngine;
using TMPro;

public class ResultCountUi : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI _countTextUi = null;
    [SerializeField]
    private TextMeshProUGUI _descriptionTextUi = null;

    public void SetCount(int count, string description)
    {
        _countTextUi.text = count.ToString();
        _descriptionTextUi.text = description;
    }
}
