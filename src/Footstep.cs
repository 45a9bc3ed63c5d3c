/*
 * Fades a footprint sprite from 0.4 alpha to nothing at 0.25 alpha per second, about 1.6 s, and
 * then destroys it.
 */
using UnityEngine;

public class Footstep : Entity
{
    [SerializeField] private SpriteRenderer sprite;

    public override void Start()
    {
        base.Start();

        sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, 0.4f);
    }

    private void Update()
    {
        if (sprite.color.a > 0) {
            sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, sprite.color.a - Time.deltaTime / 4f);
        }
        else {
            Destroy(gameObject);
        }
    }
}
