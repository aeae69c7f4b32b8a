/*
 * Shows whichever commander the account has selected, re-reading the selection on every account
 * change.
 */
using UnityEngine;
using WelbeVel;

public class CurrentCommanderUI : CommanderBase
{
    protected void OnEnable()
    {
        Singleton<Account>.Instance.OnChanged += OnAccountChanged;
        OnAccountChanged();
    }
    protected void OnDisable()
    {
        Singleton<Account>.Instance.OnChanged -= OnAccountChanged;
    }

    protected void OnAccountChanged()
    {
        // index must be updated first because CommanderData reads the list at index; otherwise the
        // previously selected commander would be shown.
        index = Singleton<Account>.Instance.CurrentCommandorIndex;
        if (CommanderData.Locked)
        {
            UnLocked(Singleton<Account>.Instance.ContainsCommandor(index), CommanderData);
        }
        else
        {
            UnLocked(true, CommanderData);
        }
        SetCommanderUI(CommanderData);
    }
}
