/*
 * A mirror with hit points that is reset to broken every time it is enabled: translucent, with its
 * collider and HP text off. AddHp turns it intact again, and each collision, after the base Mirror
 * handling, costs one point until it breaks.
 */
using ImmortalSword.Common;
using UnityEngine;

namespace ImmortalSword.Battle.Player
{
    public class ExtraMirror : Mirror
    {
        private static readonly Color IntactColor = new Color(1, 1, 1, 1f);
        private static readonly Color BrokenColor = new Color(1, 1, 1, 0.5f);

        [SerializeField] ScrollNumber textHp = null;
        
        SpriteRenderer _view;
        Collider2D _collider2d;

        int _hp;
        
        /// <summary>
        /// Components are cached in Awake, which Unity runs before the first OnEnable, so SetBroken
        /// can use them.
        /// </summary>
        void Awake()
        {
            _view = GetComponent<SpriteRenderer>();
            _collider2d = GetComponent<Collider2D>();
        }

        public bool Active
        {
            get => gameObject.activeSelf;
            set => gameObject.SetActive(value);
        }
        
        void OnEnable()
        {
            _hp = 0;
            SetBroken();
        }

        void SetBroken()
        {
            _view.color = BrokenColor;
            _collider2d.enabled = false;
            textHp.Active = false;
        }

        void SetIntact()
        {
            _view.color = IntactColor;
            _collider2d.enabled = true;
            textHp.Active = true;
        }

        /// <summary>
        /// Starting from 0, AddHp(3) makes it intact with 3. Three collisions bring it back to 0
        /// and break it, and because the collider is then off, no further hits arrive until more HP
        /// is added.
        /// </summary>
        public void AddHp(int value)
        {
            if (value < 0)
            {
                throw new System.Exception("'value' should be non negative");
            }
            
            _hp += value;
            // True only when this gain brought HP above zero, so it turns intact just then.
            if (_hp > 0 && _hp <= value)
            {
                SetIntact();
            }

            textHp.TweenTo(_hp);
        }

        protected override void OnCollisionEnter2D(Collision2D other)
        {
            base.OnCollisionEnter2D(other);
            _hp--;
            textHp.TweenTo(_hp);
            if (_hp <= 0)
            {
                SetBroken();
            }
        }
    }
}
