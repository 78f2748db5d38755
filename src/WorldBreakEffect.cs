using UnityEngine;

/// <summary>The effect that marks the target of a world break; it stays on the target.</summary>
public class WorldBreakEffect : MonoBehaviour
{
    private Transform _target;

    public void SetTarget(Transform target)
    {
        _target = target;
    }

    private void LateUpdate()
    {
        if (_target != null)
        {
            transform.position = _target.position;
        }
    }
}
