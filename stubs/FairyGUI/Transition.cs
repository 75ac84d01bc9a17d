// Stands in for FairyGUI's Transition: a named timeline of a component that plays on the stage's frame loop
// by real (unscaled) time and calls its completion callback at the end. XY, Alpha and Visible items move
// their targets, linearly when tweened.
// Leaves out: every other item type (scale, rotation, color, sound, shake, nested transitions...), eases,
// labels, hooks, reverse play, time scale and auto play.
using System.Collections.Generic;
using FairyGUI.Utils;

namespace FairyGUI
{
    public class Transition
    {
        private class Item
        {
            public float time, duration;
            public string type;
            public GObject target;
            public float[] start, end;
        }

        // Transitions now playing; the stage advances them each frame.
        private static readonly List<Transition> _playing = new List<Transition>();

        private readonly GComponent _owner;
        private readonly List<Item> _items = new List<Item>();
        private float _elapsed;
        private int _timesLeft;
        private PlayCompleteCallback _onComplete;

        public string name { get; private set; }

        public bool playing { get; private set; }

        /// <summary>
        /// The length of one play in seconds.
        /// </summary>
        public float totalDuration { get; private set; }

        // Item times and durations are in frames of the transition's frameRate (24 by default). A target is
        // a child id or name; none means the component itself.
        internal Transition(GComponent owner, XML xml)
        {
            _owner = owner;
            name = xml.GetAttribute("name", string.Empty);
            float frameRate = xml.GetAttributeFloat("frameRate", 24);
            foreach (XML ixml in xml.Elements("item"))
            {
                string target = ixml.GetAttribute("target", string.Empty);
                bool tween = ixml.GetAttributeBool("tween");
                Item item = new Item
                {
                    time = ixml.GetAttributeInt("time") / frameRate,
                    duration = tween ? ixml.GetAttributeInt("duration") / frameRate : 0,
                    type = ixml.GetAttribute("type", string.Empty),
                    target = target.Length == 0 ? owner : owner.GetChildById(target) ?? owner.GetChild(target),
                    start = ixml.GetAttributeFloats(tween ? "startValue" : "value"),
                    end = ixml.GetAttributeFloats(tween ? "endValue" : "value"),
                };
                _items.Add(item);
                totalDuration = System.Math.Max(totalDuration, item.time + item.duration);
            }
        }

        public void Play() => Play(1, 0, null);

        public void Play(PlayCompleteCallback onComplete) => Play(1, 0, onComplete);

        /// <summary>
        /// Plays times times (-1: until stopped) after delay seconds; playing again restarts.
        /// </summary>
        public void Play(int times, float delay, PlayCompleteCallback onComplete)
        {
            Stop();
            Stage.EnsureEngine();
            _timesLeft = times;
            _elapsed = -delay;
            _onComplete = onComplete;
            playing = true;
            _playing.Add(this);
        }

        /// <summary>
        /// Stops at the end state without calling the completion callback.
        /// </summary>
        public void Stop()
        {
            if (playing)
            {
                playing = false;
                _playing.Remove(this);
                _onComplete = null;
                Apply(totalDuration);
            }
        }

        internal static void AdvanceAll(float dt)
        {
            foreach (Transition transition in _playing.ToArray())
            {
                if (transition.playing)
                {
                    transition.Advance(dt);
                }
            }
        }

        internal static void StopAll() => _playing.Clear();

        private void Advance(float dt)
        {
            if (_owner.isDisposed)
            {
                Stop();
                return;
            }
            _elapsed += dt;
            // The tolerance absorbs float rounding of the summed frame times.
            if (_elapsed + 1e-4f < totalDuration)
            {
                Apply(_elapsed);
                return;
            }
            if (_timesLeft < 0 || --_timesLeft > 0)
            {
                _elapsed -= totalDuration;
                Apply(_elapsed);
                return;
            }
            // The end state is applied and the transition is idle before the callback runs, so the
            // callback may play it again.
            PlayCompleteCallback onComplete = _onComplete;
            Stop();
            onComplete?.Invoke();
        }

        private void Apply(float time)
        {
            foreach (Item item in _items)
            {
                if (time < item.time || item.target == null || item.start == null || item.end == null)
                {
                    continue;
                }
                float p = item.duration > 0 ? System.Math.Min(1, (time - item.time) / item.duration) : 1;
                float v0 = item.start[0] + (item.end[0] - item.start[0]) * p;
                switch (item.type)
                {
                    case "XY":
                        if (item.start.Length > 1 && item.end.Length > 1)
                        {
                            item.target.SetXY(v0, item.start[1] + (item.end[1] - item.start[1]) * p);
                        }
                        break;
                    case "Alpha":
                        item.target.alpha = v0;
                        break;
                    case "Visible":
                        item.target.visible = item.start[0] != 0;
                        break;
                }
            }
        }
    }
}
