using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlayerFractured : Entity
{
    [SerializeField]
    private GameObject pieces;
    public override void Start()
    {
        base.Start();
        StartCoroutine(DyingProcess());
    }

    /// <summary>
    /// Blasts the pieces outward, waits 2 to 3 seconds, then shrinks them and destroys the whole
    /// object.
    /// </summary>
    private IEnumerator DyingProcess()
    {
            for (int i = 0; i < pieces.transform.childCount; i++)
            {
            pieces.transform.GetChild(i).gameObject.GetComponent<Rigidbody>().AddExplosionForce(6f, transform.position, 1f, 0.01f, ForceMode.Impulse);
            }
        float randomWait = Random.Range(2f, 3f);
        yield return new WaitForSeconds(randomWait);
        float t = 0f;
        while (t < 1f)
        {
            // t advances once per frame, so all children shrink together until t reaches 1.
            for (int i = 0; i < pieces.transform.childCount; i++)
            {
                pieces.transform.GetChild(i).localScale = new Vector3(1f - t, 1f - t, 1f - t);
            }
            t += Time.deltaTime;
            yield return null;
        }
        // Snaps every piece to zero scale, since the loop above stops with them just short of it.
        for (int i = 0; i < pieces.transform.childCount; i++)
        {
            pieces.transform.GetChild(i).localScale = Vector3.zero;
        }
        yield return null;
        Destroy(this.gameObject);
    }
}
