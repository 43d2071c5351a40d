/*
 * Plays named states on the child Animator, slowing RotAndUpDown to 0.4, and replays the last
 * requested one whenever the object is enabled again.
 */
using UnityEngine;

public class PlayBoxAnimator : MonoBehaviour
{
    Animator _animator;
    string _lastAnim = string.Empty;

    void Awake()
    {
        _animator = GetComponentInChildren<Animator>();
    }

    void OnEnable()
    {
        if (!string.IsNullOrEmpty(_lastAnim))
        {
            _animator.Play(_lastAnim);
        }
    }

    public void PlayAnimator(string name)
    {
        if(name == "RotAndUpDown")
        {
            _animator.speed = 0.4f;
        }
        else
        {
            _animator.speed = 1.0f;
        }
        _lastAnim = name;
        _animator.Play(_lastAnim);
    }
}
