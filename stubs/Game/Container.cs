/*
 * Stand-in for the trail effect that follows a flicked character: it keeps the settings it is
 * given and draws nothing.
 */
using UnityEngine;

public class Container : MonoBehaviour
{
    public int _trailLength = 10;
    public float _spawnRate = 0.05f;
    public float _effectDuration = 0.5f;
    public float _desiredAlpha = 0.5f;
    private SpriteRenderer sprite_renderer;

    public void Init(int trailLength, float spawnRate, SpriteRenderer spriteRenderer, float effectDuration, float desiredAlpha)
    {
        _trailLength = trailLength;
        _spawnRate = spawnRate;
        sprite_renderer = spriteRenderer;
        _effectDuration = effectDuration;
        _desiredAlpha = desiredAlpha;
    }
}
