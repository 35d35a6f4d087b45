/*
 * Director subclass with no behavior of its own beyond the base.
 */
using UnityEngine;


public class DirectorPVE : Director
{
    public DirectorPVE()
    {

    }
}
