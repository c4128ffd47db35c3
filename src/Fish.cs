/*
 * A denizen that, besides the base player greeting, says thanks when it enters a trigger tagged
 * River while not held.
 */
using UnityEngine;

public class Fish : Denizen
{
    internal override void HandleTriggerEnter(Collider other)
    {
        base.HandleTriggerEnter(other);

        if (other.transform.tag == "River" && !isHeld)
        {
            SayThanks();
        }
    }
}
