/*
 * Tints a light toward the current game's color whenever a room update includes the game setting
 * key. It blends from the previous target color as the interpolator reports its progress. Awake
 * subscribes both handlers, so FlowController must exist before this object wakes.
 */
using System.Collections.Generic;
using UnityEngine;

public class WorldManager : MonoBehaviour
{
#pragma warning disable 0649 // Field is never assigned

    [SerializeField] private Light _light = null;
    [SerializeField] private BaseInterper _colorInterper = null;

#pragma warning restore 0649 // Field assigned to null

    private Color _fromColor = Color.white;
    private Color _toColor = Color.white;
    private bool _firstCall = true;

    private void Awake()
    {
        _colorInterper.OnInterpUpdated += OnColorUpdated;
        FlowController.instance.OnRoomUpdated += OnRoomUpdated;
    }

    public void OnRoomUpdated(List<string> keys)
    {
        //major game shift means we shift colors
        if (FlowController.Contains(FlowController.instance.SettingToKey(GameType.None,
            FlowController.SettingInt.Game, FlowController.InvalidIndex), keys))
        {
            var gameData = FlowController.instance.gameData.GetData(FlowController.instance.GetGame());
            // The blend starts from the previous target color, not the light's current color, so
            // the first change starts from white. The interpolator is reset to 0 so that
            // OnColorUpdated begins at _fromColor. When aiming at 1, only the first change passes
            // true as the second argument.
            _fromColor = _toColor;
            _toColor = gameData.color;
            _colorInterper.SetGoal(0f, true);
            _colorInterper.SetGoal(1f, _firstCall);
            _firstCall = false;
        }
    }

    private void OnColorUpdated(float interpValue)
    {
        var color = Color.Lerp(_fromColor, _toColor, interpValue);
        _light.color = color;
    }
}
