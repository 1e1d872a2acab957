/*
 * Tracks which menu list is current and the process value in effect for it.
 */
using System;

[Serializable]
public class MenuHistory
{
    public int process;

    public MenuList menuList;

    private bool initialized;

public MenuHistory()
{
    // initialized starts false, so a new object always sets process to 888.
    if (initialized) return;
    process = 888;
    initialized = true;
}

    public MenuHistory(MenuList ml, MenuHistory lp)
    {
        if (!initialized)
        {
            process = 888;
            initialized = true;
        }
        menuList = ml;
        // A list process of -1 means inherit: ml.process -1 with lp.process 3 gives 3, while
        // ml.process 5 gives 5.
        if (ml.process == -1)
            process = lp.process;
        else
            process = ml.process;
    }
}
