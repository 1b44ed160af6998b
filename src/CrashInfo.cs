/*
 * Records which rails a wreck blocks from removal and releases them all when the wreck object is
 * destroyed. The set is saved as integer rail keys and rebuilt on load, blocking each restored
 * rail the same way.
 */
using System.Collections.Generic;
using UnityEngine;

public class CrashInfo : MonoBehaviour {

    public HashSet<Rail> blocked_rails = new HashSet<Rail>();

    // Use this for initialization
    void Start () {
		
	}
	
	public void AddBlockedRail (Rail rail) {
        // Add returns false for a rail already held, so BlockRailRemove is never repeated for the
        // same rail.
        if(blocked_rails.Add(rail))
        {
            rail.BlockRailRemove();
        }
    }

    private void OnDestroy()
    {
        foreach (Rail rail in blocked_rails)
        {
            rail.UnlockRailRemove();
        }
    }

    public LevelSerializer.CrashInfo Serialize()
    {
        LevelSerializer.CrashInfo ci = new LevelSerializer.CrashInfo()
        {
            x = this.transform.position.x,
            y = this.transform.position.y,
            z = this.transform.position.z,
            blocked_rails_remove = new int[this.blocked_rails.Count]
        };
        int i = 0;
        foreach(Rail rail in this.blocked_rails)
        {
            // Uses the same key packing as CarriageScript.Serialize: rotateAngle·1000 + mceilx·10
            // + mceilz, plus 1000000 for quarter rails.
            ci.blocked_rails_remove[i] = (int)rail.rotateAngle * 1000 + rail.mceilx * 10 + rail.mceilz + (rail.b_isQuarter ? 1000000 : 0);
            i++;
        }

        return ci;
    }
    public void UnSerialize(LevelSerializer.CrashInfo ci)
    {
        this.transform.position = new Vector3(ci.x, ci.y, ci.z);
        // A null array is tolerated; no rails are blocked then.
        if(ci.blocked_rails_remove != null)
        {
            Rail rail;
            for (int i = 0; i < ci.blocked_rails_remove.Length; i++)
            {
                rail = ListOfRails.GetInstance().GetRail(ci.blocked_rails_remove[i] > 1000000 ? ci.blocked_rails_remove[i] - 1000000 : ci.blocked_rails_remove[i], (ci.blocked_rails_remove[i] > 1000000));
                if(this.blocked_rails.Add(rail))
                {
                    rail.BlockRailRemove();
                }
            }
        }
    }
}
