/*
 * Randomly reconfigures every RandomizedCannon under this object, inactive ones included, using
 * one behaviour mode per call that all its cannons share. Each cannon is first reset to a
 * baseline: control disabled, no auto fire, continuous rotation and no time override. It then gets
 * a direction list built from the entry that index picks in its own Directions array, and finally
 * its rotation is reset and its style refreshed. In mode 4 the cannon at position 1 reads a
 * direction stored by the cannon at position 0.
 */
using UnityEngine;
using System;

// change direction randomly
// auto fire randomly
// enable cannon control randomly
// rotate cannon randomly

public class RandomizedSection : MonoBehaviour {

    public void EnterAsInstance(int index, System.Random random)
    {
        // Next's upper bound is exclusive, so type is 0 to 4, one per branch below, drawn once for
        // the whole section.
        var type = random.Next(0, 5);
        var cannons = gameObject.GetComponentsInChildren<RandomizedCannon>(true);
        var cannonDirection = Direction.Up;
        for (var c = 0; c < cannons.Length; c++)
        {
            var randomizedCannon = cannons[c];
            var cannon = randomizedCannon.gameObject.GetComponent<Cannon>();
            // Cycles through the cannon's Directions as index grows; index 5 with three entries
            // picks entry 2, and an empty array makes the modulo throw.
            var directionIndex = index % randomizedCannon.Directions.Length;
            var direction = randomizedCannon.Directions[directionIndex];

            var control = cannon.gameObject.GetComponent<CannonControl>();
            if (control != null) control.Disable();
            cannon.AutoFire = false;

            cannon.Rotation.OverrideTimePerDirection = 0;
            cannon.Rotation.Movement = MovementMode.Continuous;

            if (type == 0)
            {
                // Full eight-step cycle starting four steps past direction: for direction 2 an
                // even cannon gets 6,7,0,1,2,3,4,5, while odd cannons start four steps further, at
                // 2.
                var dirs = new Direction[8];
                for (var i = 0; i < 8; i++)
                {
                    var diff = (int)direction + (i + 4);
                    if(c%2==1)
                    {
                        diff += 4;
                    }
                    dirs[i] = (Direction)(diff % 8);
                }
                cannon.Rotation.Directions = dirs; 
            }
            else if (type == 1)
            {
                // Either 0 or 1, shifting the whole cycle back one step; the sum stays at least 3,
                // so the modulo never sees a negative value.
                var offsync = random.Next(0, 2);
                var dirs = new Direction[8];
                for (var i = 0; i < 8; i++)
                {
                    var diff = (int)direction + (i + 4) - offsync;
                    dirs[i] = (Direction)(diff % 8);
                }
                cannon.Rotation.Directions = dirs;
                cannon.Rotation.ResetDirections();
                control = cannon.gameObject.GetComponent<CannonControl>();
                if (control == null)
                {
                    cannon.gameObject.AddComponent<CannonControl>();
                }
                else
                {
                    control.enabled = true;
                    control.Setup();
                }
            }
            else if (type == 2)
            {
                cannon.Rotation.Directions = new Direction[] { direction };
            }
            else if (type == 3)
            {
                cannon.Rotation.Directions = new Direction[] { direction };
                cannon.AutoFire = true;
            }
            else if (type == 4)
            {
                if (c == 1)
                {
                    // Four steps round the eight-value cycle from cannon 0's direction, so cannon
                    // 1 alternates discretely between that and its own direction while auto
                    // firing.
                    var firstDirection = (Direction)((((int)cannonDirection) + 4) % 8);
                    cannon.Rotation.Directions = new Direction[] { firstDirection, direction };
                    cannon.Rotation.OverrideTimePerDirection = 1;
                    cannon.Rotation.Movement = MovementMode.Discrete;
                    cannon.AutoFire = true;
                }
                else
                {
                    cannon.Rotation.Directions = new Direction[] { direction };
                    cannonDirection = direction;
                }
            }
            cannon.Rotation.ResetDirections();
            cannon.UpdateStyle();
        }
    }
}
