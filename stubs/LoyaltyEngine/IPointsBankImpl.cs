// Stand-in for the loyalty engine's points-bank plug-in contract: the engine calls a points-bank
// adapter only through this interface.
using System;
using MarsFramework.Entities;
using Obvifen.MMS.Entities.PointsBank;

namespace MarsFramework.Interfaces
{
    public interface IPointsBankImpl : IDisposable
    {
        AccountInfoSearchResult AccountInfo(ImplementationDataObject data);
        DemographicsSearchResult Demographics(ImplementationDataObject data);
        PointBalanceSearchResult PointBalance(ImplementationDataObject data);
        RedeemPointsSearchResult RedeemPoints(ImplementationDataObject data);
        CancelPointsSearchResult CancelPoints(ImplementationDataObject data);
        ReturnPointsSearchResult ReturnPoints(ImplementationDataObject data);
        IssuePointsSearchResult IssuePoints(ImplementationDataObject data);
        ReversePointsSearchResult ReversePoints(ImplementationDataObject data);
        TransactionSearchResult TransactionHistory(ImplementationDataObject data);
        HoldPointsSearchResult HoldPoints(ImplementationDataObject data);
        ServiceStausSearchResult ServiceStatusCheck(ImplementationDataObject data);
        AccountBalancesSearchResult AccountBalances(ImplementationDataObject data);
        TransactionExtendedSearchResult TransactionHistoryExtended(ImplementationDataObject data);
        AccountBalancesByDescriptionSearchResult AccountBalancesByDescription(ImplementationDataObject data);
    }
}
