/*
 * Wraps a CountedExpenditure. The constructor throws for any other Expenditure subtype, then
 * registers the wrapped single expenditure info with a selected count of zero in the base
 * dictionary.
 */
using System;
using static TrustYourDoctor.Core.DayConclusion.DoctorExpenditureData;
using UnityEngine;

namespace TrustYourDoctor.Runtime.UI.Expenditures
{
	public class CountedExpenditureModel : ExpenditureModel
	{
		private readonly CountedExpenditure _countedExpenditure;
		public int maxCount;

		public CountedExpenditureModel(Expenditure expenditure) : base(expenditure)
		{
			if (expenditure is not CountedExpenditure countedExpenditure)
			{
				throw new Exception("Expenditure of CountedExpenditureModel must be CountedExpenditure");
			}

			_countedExpenditure = countedExpenditure;
			AddExpendituresType();
		}

		private void AddExpendituresType()
		{
			expenditureInfos.Add(_countedExpenditure.expenditureInfo, 0);

			Debug.Log("Expenditure added CountedExpenditureModel");
		}
	}
}
