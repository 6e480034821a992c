/*
 * Wraps a SingleExpenditure. The constructor throws for any other Expenditure subtype, then
 * registers its one expenditure info with a selected count of zero.
 */
using System;
using static TrustYourDoctor.Core.DayConclusion.DoctorExpenditureData;
using UnityEngine;

namespace TrustYourDoctor.Runtime.UI.Expenditures
{
	public class SingleExpenditureModel : ExpenditureModel
	{
		private readonly SingleExpenditure _singleExpenditure;

		public SingleExpenditureModel(Expenditure expenditure) : base(expenditure)
		{
			if (expenditure is not SingleExpenditure singleExpenditure)
			{
				throw new Exception("Expenditure of SingleExpenditureModel must be SingleExpenditure");
			}
			_singleExpenditure = singleExpenditure;

			AddExpendituresType();
		}

		private void AddExpendituresType()
		{
			expenditureInfos.Add(_singleExpenditure.expenditureInfo, 0);

			Debug.Log("Expenditure added SingleExpenditureModel");
		}
	}
}
