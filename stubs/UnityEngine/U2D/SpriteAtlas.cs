// Stands in for UnityEngine.U2D.SpriteAtlas. There is no packed art: every sprite asked for is a
// new blank 1x1 placeholder carrying the asked name (Unity too returns a new clone per call).
namespace UnityEngine.U2D
{
    public class SpriteAtlas : Object
    {
        public Sprite GetSprite(string name)
        {
            var sprite = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f));
            sprite.name = name;
            return sprite;
        }
    }
}
