// Stands in for FairyGUI's Transition: a named timeline of a component that plays once on the stage's frame
// loop by real (unscaled) time and calls its completion callback at the end. Tweened XY and Alpha items move
// their child targets (named by id) linearly, in frames of 24 per second.
// Leaves out: every other item type (visible, scale, rotation, color, sound, shake, nested transitions...),
// untweened items, frame rates, eases, repeats, delays, Stop, labels, hooks, reverse play, time scale and auto
// play.
using System.Collections.Generic;
using FairyGUI.Utils;

namespace FairyGUI
{
    public class Transition
    {
        private const float FrameRate = 24;

        private class Item
        {
            public float time, duration;
            public string type;
            public GObject target;
            public float[] start, end;
        }

        // Transitions now playing; the stage advances them each frame.
        private static readonly List<Transition> _playing = new List<Transition>();

        private readonly List<Item> _items = new List<Item>();
        private readonly float _totalDuration;
        private float _elapsed;
        private PlayCompleteCallback _onComplete;

        internal Transition(GComponent owner, XML xml)
        {
            name = xml.GetAttribute("name", string.Empty);
            foreach (XML ixml in xml.Elements("item"))
            {
                Item item = new Item
                {
                    time = ixml.GetAttributeInt("time") / FrameRate,
                    duration = ixml.GetAttributeInt("duration") / FrameRate,
                    type = ixml.GetAttribute("type", string.Empty),
                    target = owner.GetChildById(ixml.GetAttribute("target", string.Empty)),
                    start = ixml.GetAttributeFloats("startValue"),
                    end = ixml.GetAttributeFloats("endValue"),
                };
                _items.Add(item);
                _totalDuration = System.Math.Max(_totalDuration, item.time + item.duration);
            }
        }

        public string name { get; private set; }

        public bool playing { get; private set; }

        /// <summary>
        /// Plays from the start (playing again restarts).
        /// </summary>
        public void Play(PlayCompleteCallback onComplete)
        {
            Stage.EnsureEngine();
            _elapsed = 0;
            _onComplete = onComplete;
            playing = true;
            _playing.Remove(this);
            _playing.Add(this);
        }

        internal static void AdvanceAll(float dt)
        {
            foreach (Transition transition in _playing.ToArray())
            {
                transition.Advance(dt);
            }
        }

        internal static void StopAll() => _playing.Clear();

        private void Advance(float dt)
        {
            _elapsed += dt;
            // The tolerance absorbs float rounding of the summed frame times.
            if (_elapsed + 1e-4f < _totalDuration)
            {
                Apply(_elapsed);
                return;
            }
            // The end state is applied and the transition is idle before the callback runs, so the
            // callback may play it again.
            Apply(_totalDuration);
            playing = false;
            _playing.Remove(this);
            PlayCompleteCallback onComplete = _onComplete;
            _onComplete = null;
            onComplete?.Invoke();
        }

        private void Apply(float time)
        {
            foreach (Item item in _items)
            {
                if (time < item.time)
                {
                    continue;
                }
                float p = item.duration > 0 ? System.Math.Min(1, (time - item.time) / item.duration) : 1;
                float v0 = item.start[0] + (item.end[0] - item.start[0]) * p;
                switch (item.type)
                {
                    case "XY":
                        item.target.SetXY(v0, item.start[1] + (item.end[1] - item.start[1]) * p);
                        break;
                    case "Alpha":
                        item.target.alpha = v0;
                        break;
                }
            }
        }
    }
}
