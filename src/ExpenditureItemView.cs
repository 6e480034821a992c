/*
 * Base for views that display an ExpenditureModel; subclasses call NotifyChange to raise OnChange.
 */
using System;
using TrustYourDoctor.Runtime.UI.Expenditures;
using UnityEngine;

public abstract class ExpenditureItemView : MonoBehaviour
{
    public event Action OnChange;
    protected void NotifyChange()
    {
        OnChange?.Invoke();
    }

    public abstract void SetupModel(ExpenditureModel model);
}
