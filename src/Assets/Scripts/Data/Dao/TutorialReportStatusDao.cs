/*
 * Tracks which tutorial report steps have been recorded, one entry per ReportStatus name, in
 * TutorialReportStatus.dat. Once End is recorded, MarkStatus refuses every later step.
 */
using Selririx.Moefan.Models.Entities;
using Selririx.Framework;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;
using UniLinq;
using UnityEngine;

namespace Selririx.Moefan.Data.Dao
{
    public class TutorialReportStatusDao : DaoListBase<TutorialReportStatus>
    {
        public TutorialReportStatusDao()
            : base("TutorialReportStatus.dat")
        {
        }

        /// <summary>
        /// True once End has been recorded.
        /// </summary>
        public bool IsAllMarked()
        {
            return IsMarked(TutorialReportStatus.ReportStatus.End);
        }

        /// <summary>
        /// Compares against the enum member's name as stored in status. List.Find gives null when
        /// nothing matches.
        /// </summary>
        public bool IsMarked(TutorialReportStatus.ReportStatus reportStatus)
        {
            TutorialReportStatus item = SelectAll().Find(l => l.status == reportStatus.ToString());
            if (item == null)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Appends a step only while End is unrecorded and the step is new, so each step is stored
        /// at most once. Returns true only when it appended and saved.
        /// </summary>
        public bool MarkStatus(TutorialReportStatus.ReportStatus reportStatus)
        {
            if (!IsAllMarked() && !IsMarked(reportStatus))
            {
                Debug.Log("::::::::::::::::::::::::::::Call -- MarkStatus -- Send  .. " + reportStatus);
                var list = SelectAll();
                list.Add(TutorialReportStatus.Create(reportStatus));
                Save(list);
                return true;
            }
            Debug.Log("::::::::::::::::::::::::::::Call -- MarkStatus -- Failed .. " + reportStatus);
            return false;
        }
    }
}
