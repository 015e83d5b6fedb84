/*
 * Static holder for the report list that ApiServices.GetAuthorizedReports fills.
 */
using Valbeno.ViewModels;
using System.Collections.Generic;

namespace Valbeno.MobileApp.Helpers
{
    static class AuthorizedReports
    {
        public static List<AvailableMobileReportModel> Reports { get; set; }
    }
}
