/*
 * Summary of one check report for a list, with times and progress kept as text. Its
 * auto-properties raise no change notices, so later changes do not reach bound views.
 */
using System;

namespace zalbeNia.ViewModel.Dtos
{
    public class CzCheckReportDto:NotifyPropertyBase
    {
        public string ReportId
        {
            get;set;
        }

        public string ReportName
        {
            get;set;
        }

        public string StartTime
        {
            get;set;
        }

        public string FinishTime
        {
            get; set;
        }

        public string Progress
        {
            get;set;
        }

        public string Operator
        {
            get; set;
        }


        public bool IsTest
        {
            get; set;
        }
    }
}
