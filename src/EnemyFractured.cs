using UnityEngine;
using System.Collections;

public class EnemyFractured : Entity
{
    [SerializeField] private GameObject pieces;

    public override void Start()
    {
        base.Start();

        StartCoroutine(DyingProcess());
    }

    /// <summary>
    /// Blows the pieces apart, leaves them 2–3 s, shrinks them, then removes the object.
    /// </summary>
    private IEnumerator DyingProcess()
    {
        // Apply explosion force to each piece
        for (int i = 0; i < pieces.transform.childCount; i++) {
            Rigidbody rb = pieces.transform.GetChild(i).gameObject.GetComponent<Rigidbody>();

            rb.AddExplosionForce(6f, transform.position, 1f, 0.01f, ForceMode.Impulse);
        }

        // Time that the parts will remain visible
        var tVisible = Random.Range(2f, 3f);
        yield return new WaitForSeconds(tVisible);

        float t = 0;

        // t grows once per frame, so all pieces shrink together over one second.
        while (t < 1f) {
            for (int i = 0; i < pieces.transform.childCount; i++) {
                pieces.transform.GetChild(i).localScale = new Vector3(1f - t, 1f - t, 1f - t);
            }

            t += Time.deltaTime;

            yield return null;
        }

        // Forces every piece to zero scale, because the loop above ends just short of it.
        for (int i = 0; i < pieces.transform.childCount; i++) {
            pieces.transform.GetChild(i).localScale = Vector3.zero;
        }

        yield return null;

        Destroy(gameObject);
    }
}
