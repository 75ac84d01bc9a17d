/*
 * An interface for tween players with four Play overloads and two Then overloads, one taking a
 * player and one an Action, plus Complete, Interrupt and IsPlaying. Play and Then return
 * ITweenPlayer, so calls can be chained.
 */
using System;

namespace SelmeTix.Tween
{
    public interface ITweenPlayer
    {
        bool IsPlaying { get; }

        ITweenPlayer Then(ITweenPlayer next);
        ITweenPlayer Then(Action done);

        ITweenPlayer Play(float fps, bool loop, float duration);
        ITweenPlayer Play(bool loop, bool inverse);
        ITweenPlayer Play(bool loop, float duration);
        ITweenPlayer Play();

        void Complete();

        void Interrupt(bool revert = false);
    }
}
