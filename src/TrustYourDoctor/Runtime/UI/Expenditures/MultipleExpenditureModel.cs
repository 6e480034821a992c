/*
 * Wraps a MultipleExpenditure by registering each info from its list with a selected count of
 * zero. The constructor throws for any other Expenditure subtype.
 */
using System;
using static TrustYourDoctor.Core.DayConclusion.DoctorExpenditureData;
using UnityEngine;

namespace TrustYourDoctor.Runtime.UI.Expenditures
{
	public class MultipleExpenditureModel : ExpenditureModel
	{
		private readonly MultipleExpenditure _multipleExpenditure;

		public MultipleExpenditureModel(Expenditure expenditure) : base(expenditure)
		{
			if (expenditure is not MultipleExpenditure multipleExpenditure)
			{
				throw new Exception("Expenditure of MultipleExpenditureModel must be MultipleExpenditure");
			}

			_multipleExpenditure = multipleExpenditure;

			AddExpenditureTypes();
		}

		private void AddExpenditureTypes()
		{
			foreach (DoctorExpenditureInfo info in _multipleExpenditure.expenditureInfos)
			{
				// Dictionary.Add throws ArgumentException if the same info appears twice in the
				// list.
				expenditureInfos.Add(info, 0);
			}

			Debug.Log("Expenditures added MultipleExpenditureModel");
		}
	}
}
