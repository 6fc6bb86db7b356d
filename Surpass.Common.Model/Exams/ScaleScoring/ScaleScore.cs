/*
 * A serializable scale score setup that holds its rows, ids, version and ScaleScoreType.
 */
using System;
using System.Collections.Generic;
using Surpass.Common.Model.Exams.ScaleScoring.Interfaces;

namespace Surpass.Common.Model.Exams.ScaleScoring
{
    [Serializable]
    public class ScaleScore : IScaleScore
    {
        private List<ScaleScoreItem> _scaleScoreModel;
        public List<ScaleScoreItem> ScaleScoreItems
        {
            // Creates and keeps an empty list on first read, so the getter never returns null,
            // even after null is assigned.
            get { return _scaleScoreModel ?? (_scaleScoreModel = new List<ScaleScoreItem>()); }
            set { _scaleScoreModel = value; }
        }
        public bool RequiresScaleScore
        {
            // Reads the field, not the property, so this check does not create the list. For
            // example, IBScaleScoreID 5 with no rows gives false.
            get { return IBScaleScoreID > 0 && _scaleScoreModel != null && _scaleScoreModel.Count > 0; }
        }
        public int IBScaleScoreID { get; set; }
        public int ScaleScoreVersion { get; set; }
        public int ScaleScoreID { get; set; }
        public ScaleScoreType ScaleScoreType { get; set; }
    }
}
