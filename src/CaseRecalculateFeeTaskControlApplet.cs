using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using Welririx.Configuration;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.BatchProcessing;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;

namespace Welririx.CDR.CodeEnforcement
{
    /// <summary>
    /// Class contains recalculate fee batch configuration information
    /// </summary>
    [Serializable]
    public class CaseRecalculateFeeBatchConfig
    {
        /// <summary>
        /// Batch settings serialized to XML as the task configuration: the commit batch size and
        /// the fee type keys joined with underscores.
        /// </summary>
        public int nNumOfRecsToCommit = 0;
        public string AllFeeTypeKeys = string.Empty;
    }

    #region CaseRecalculateFeeTaskControlApplet Class

    /// <summary>
    /// Case Recalculate Fees Task Control Class
    /// </summary>
    public class CaseRecalculateFeeTaskControlApplet : ContainedVisualApplet, ITaskApplet
    {
        #region Fields

        private string m_strCallersUCCID;
        private string m_RecalcFeeConfigPageName = "CaseRecalculateFeeTaskControl.ascx";

        private CaseRecalculateFeeBatchConfig m_RecalcFeeConfig = new CaseRecalculateFeeBatchConfig();

        #endregion Fields

        /// <summary>
        /// Gets Recalculate Fee Applet Page Url
        /// </summary>
        protected override string PageUrl
        {
            get
            {
                return PagePath + "/" + m_RecalcFeeConfigPageName;
            }
        }

        #region ITaskApplet Members

        /// <summary>
        /// Gets or sets recalculate fee batch Task Configuration
        /// </summary>
        public string TaskConfig
        {
            get
            {
                // Reads the config from state, not the field, so the XML reflects the last value
                // saved there; a missing value yields an empty string.
                XmlSerializer xmlSerializer = new XmlSerializer(typeof(CaseRecalculateFeeBatchConfig));
                StringBuilder sbBuf = new StringBuilder();
                StringWriter stringWriter = new StringWriter(sbBuf);
                m_RecalcFeeConfig = (CaseRecalculateFeeBatchConfig)GetStateValue("ConfigData");
                if (m_RecalcFeeConfig != null)
                {
                    xmlSerializer.Serialize(stringWriter, m_RecalcFeeConfig);
                }

                return sbBuf.ToString();
            }
            // An empty value leaves the current config in place and saves it back to state again.
            set
            {
                // Create an XML serializer object
                XmlSerializer xmlSerializer = new XmlSerializer(typeof(CaseRecalculateFeeBatchConfig));

                // Create a string reader
                StringReader stringReader = null;

                // See if we have the data to work with
                if (value.Length > 0)
                {
                    // Create a string reader and deserialize the property to it
                    stringReader = new StringReader(value);

                    XmlReaderSettings readerSettings = new XmlReaderSettings();
                    // DTDs are prohibited and no resolver is set, so the task XML cannot pull in
                    // external entities or expand entity definitions.
                    readerSettings.DtdProcessing = DtdProcessing.Prohibit;
                    readerSettings.XmlResolver = null;
                    using (XmlReader xmlReader = XmlReader.Create(stringReader, readerSettings))
                    {
                        m_RecalcFeeConfig = (CaseRecalculateFeeBatchConfig)xmlSerializer.Deserialize(xmlReader);
                    }
                }

                SaveStateValue("ConfigData", m_RecalcFeeConfig);

            }
        }

        /// <summary>
        /// Gets recalculate fee batch page Name
        /// </summary>
        public string TaskConfigPageName
        {
            get
            {
                return m_RecalcFeeConfigPageName;
            }
        }
        #endregion ITaskApplet Members

        /// <summary>
        /// Clean State Settings
        /// </summary>
        protected override void CleanUpStateSettings()
        {
            base.CleanUpStateSettings();

            ClearStateValue("ConfigData");
        }

		/// <summary>
		/// Sets recalculate fee batch default values
		/// </summary>
		/// <returns>Success</returns>
		protected override Result SetDefaultValues()
		{
			Result result = Result.Success;

			result = base.SetDefaultValues();
			if (m_RecalcFeeConfig != null)
			{
				// Seeds state with an empty config so GetFieldValues and SetFieldValues find a
				// value even before any config is set.
				SaveStateValue("ConfigData", m_RecalcFeeConfig);
			}

			if (CompList != null)
			{
				CompList.Clear();
			}

			// The fee type collection starts empty; SetFieldValues and the add popup fill it, and
			// GetFieldValues reads it back.
			IFeeTypeCollection feeTypeCollection = (IFeeTypeCollection)ServerApplication.NewComponent("Welririx.CDR.CodeEnforcement.FeeTypeCollection", null, CurrentUser);
			if (feeTypeCollection != null)
			{
				CompList.Add(feeTypeCollection, "FeeTypeCollection");
			}

			return result;
		}

        /// <summary>
        /// Loads Recalculate fee batch data.
        /// </summary>
        /// <returns></returns>
        protected override Result InitialLoad()
        {
            Result rRet = Result.Success;

            if (m_RecalcFeeConfig != null)
            {
                rRet = SetFieldValues();
            }

            return rRet;
        }

		/// <summary>
		/// Initializes the recalculate fee batch view
		/// </summary>
		/// <param name="key">Object Key</param>
		/// <param name="ucc">UserControlContainer Object</param>
		/// <returns></returns>
		public override Result InitViewEx(object key, UserControlContainer ucc)
		{
			Result rRet = Result.Success;
			rRet = base.InitViewEx(key, ucc);

			// Records the caller's container ID before the key is applied; a non-empty string key
			// is treated as config XML.
			m_strCallersUCCID = ucc.UniqueID;

			if (rRet.IsSuccess)
			{
				if (key != null && key is string && key.ToString().Length > 0)
				{
					TaskConfig = (string)key;
				}
			}

			return rRet;
		}

		/// <summary>
		/// Initializes recalculate fee Batch view.
		/// </summary>
		/// <param name="key">Object Key</param>
		/// <param name="id">Object ID</param>
		/// <param name="sConfig">configuration</param>
		/// <returns></returns>
		public Result InitViewEx(object key, string id, string sConfig)
        {
            Result rRet = Result.Success;

            // A null config skips both the config and the caller ID; the base init still runs.
            if (sConfig != null)
            {
                m_strCallersUCCID = id;

                if (rRet.IsSuccess)
                {
                    if (sConfig != null)
                    {
                        TaskConfig = sConfig;
                    }
                }
            }
           if (rRet.IsSuccess)
            {
               rRet = base.InitViewEx(key, id);
            }
            
                return rRet;
        }

        /// <summary>
        /// Perform Field validation for Recalculate Fee Batch Task.
        /// </summary>
        /// <returns></returns>
        public override Result OnValidate()
        {
            Result rRet = Result.Success;

            if (ValidatePageControls())
            {
                rRet = GetFieldValues();
            }

            return rRet;
        }

        /// <summary>
        /// Event handler to remove fee type from grid
        /// </summary>
        /// <returns></returns>
        public Result OnFeeTypeRemove()
        {
			Result result = Result.Success;

			GridState grdfeeGridState = (GridState)GetControlValueContaining("gFeeDescription");
			if (grdfeeGridState != null && grdfeeGridState.DeletedKeys != null)
			{
				int feeTypeKey = 0;
				// Only the first deleted key is handled, so each remove event is expected to
				// delete one row.
				feeTypeKey = (int)grdfeeGridState.DeletedKeys[0];
				if (feeTypeKey > 0)
				{
					DeleteFeeType(feeTypeKey);
				}
			}

			return result;
        }

        /// <summary>
        /// Method to Open popup window to select Fee Description to Add
        /// </summary>
        /// <returns></returns>
        public Result OnFeeTypeAdd()
        {
            Result rRet = Result.Success;

            IFeeType ft = (IFeeType)ServerApplication.NewComponent("Welririx.CDR.CodeEnforcement.FeeType", null, this.CurrentUser);

            if (ft != null)
            {
                rRet = CallChildApplet("Welririx.CDR.CodeEnforcement.CaseFeeDescPopupApplet", new EventDelegate(FeeDescPopupClosed), ft);
            }

            return rRet;
        }

        /// <summary>
        /// Method will be called after closing the Select Fee Description popup window
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        public Result FeeDescPopupClosed(params object[] val)
        {
            if (val != null && val.Length > 0 && val[0] is GridState)
            {
                GridState gridState = val[0] as GridState;

                if (gridState != null && gridState.SelectedRows.Count > 0)
                {
                    IFeeTypeCollection fcoll = (IFeeTypeCollection)CompList.GetByID("FeeTypeCollection");
                    if (fcoll != null)
                    {
                        // Loop through the selected rows
                        foreach (GridState.GridRow row in gridState.SelectedRows)
                        {
                            foreach (GridState.GridCell cell in row.Cells)
                            {
                                // Column ID
                                if (cell.Column.ID != null && cell.Column.Bind.CompareTo("FeeType.FeeTypeKey") == 0)
                                {
                                    // Get the selected fee type key
                                    int selectedFeeTypeKey = int.Parse(cell.Value.ToString());
                                    // Keys of 1 or less are not real fee types and are skipped;
                                    // break ends only the cell loop, so the next row is still
                                    // checked.
                                    if (selectedFeeTypeKey <= 1)
                                    {
                                        break;
                                    }
                                    else
                                    {
                                        IFeeType feeType = (IFeeType)NewComponent("Welririx.CDR.CodeEnforcement.FeeType", CurrentUser);
                                        if (feeType == null)
                                        {
                                            break;
                                        }
                                        else
                                        {
                                            feeType.FeeTypeKey = selectedFeeTypeKey;
                                            if (feeType.FeeTypeKey <= 1)
                                            {
                                                break;
                                            }
                                            feeType.LoadByKey();
                                            // AddUnique keeps a fee type chosen twice from
                                            // appearing twice in the list.
                                            fcoll.AddUnique(feeType);
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                        {
                            GridState feeDescGridState = (GridState)GetControlValueContaining("gFeeDescription");
                            if (feeDescGridState != null)
                            {
                                // Refreshed after all rows are added so the grid shows the updated
                                // collection.
                                feeDescGridState.Refresh(true);
                            }
                        }
                    }
                }
            }
            return Result.Success;
        }

        /// <summary>
        /// Method to Delete Fee type from the collection
        /// and refresh the grid
        /// </summary>
        private void DeleteFeeType(int nFeeTypeKey)
        {
            IFeeTypeCollection feeTypecoll = (IFeeTypeCollection)CompList.GetByID("FeeTypeCollection");
            //In case, fee type collection is null, refresh the grid
            if (feeTypecoll != null)
            {
                foreach (IFeeType ft in feeTypecoll)
                {
                    if (ft.FeeTypeKey == nFeeTypeKey)
                    {
                        feeTypecoll.Remove(ft);
                        break;
                    }
                }
            }
            {
                GridState feeDescGridState = (GridState)GetControlValueContaining("gFeeDescription");
                if (feeDescGridState != null)
                {
                    feeDescGridState.Refresh(true);
                }
            }
        }

        /// <summary>
        /// Gets Recalculate fee batch field values.
        /// </summary>
        /// <returns></returns>
        private Result GetFieldValues()
        {
            string strFeeTypeKeys = string.Empty;
            Result rRet = Result.Success;

            m_RecalcFeeConfig = (CaseRecalculateFeeBatchConfig)GetStateValue("ConfigData");

            if (m_RecalcFeeConfig != null)
            {
                #region Concatenate FeeTypeKeys for all fee types

                // Concatenate the fee type keys into one string
                IFeeTypeCollection feeTypeColl = (IFeeTypeCollection)CompList.GetByID("FeeTypeCollection");
                if (feeTypeColl != null && feeTypeColl.Count > 0)
                {
                    // Loop thru all of the fee type objects
                    foreach (IFeeType ft in feeTypeColl)
                    {
                        // Concatenate the fee type keys into one string
                        if (ft.FeeTypeKey > 1)
                        {
                            // Each key is followed by an underscore, e.g. keys 12 and 40 give
                            // "12_40_"; the trailing empty piece is dropped when parsed back.
                            strFeeTypeKeys += ft.FeeTypeKey.ToString() + "_";
                        }
                    }
                }

                #endregion Concatenate FeeTypeKeys for all fee types

                // Store the number of records to commit
                m_RecalcFeeConfig.nNumOfRecsToCommit = (int)GetControlValue(GetDecoratedName("ebNumOfRec"));

                // Store the list of fee type keys
                m_RecalcFeeConfig.AllFeeTypeKeys = strFeeTypeKeys;

                SaveStateValue("ConfigData", m_RecalcFeeConfig);
            }
            return rRet;
        }

        /// <summary>
        /// Sets recalculate fee batch Field values
        /// </summary>
        /// <returns></returns>
        private Result SetFieldValues()
        {
            Result rRet = Result.Success;

            m_RecalcFeeConfig = (CaseRecalculateFeeBatchConfig)GetStateValue("ConfigData");

            if (m_RecalcFeeConfig != null)
            {
                // A blank key list skips the fee types but still restores the commit count below.
                if (m_RecalcFeeConfig.AllFeeTypeKeys.Trim().Length > 0)
                {
                    IFeeTypeCollection feeTypeColl = (IFeeTypeCollection)CompList.GetByID("FeeTypeCollection");


                    if (feeTypeColl != null)
                    {
                        string[] aryFeeTypeKeys = m_RecalcFeeConfig.AllFeeTypeKeys.Split('_');
                        if (aryFeeTypeKeys != null && aryFeeTypeKeys.Length > 0)
                        {
                            string NumberChars = "1234567890";
                            char[] NumberCharArray = NumberChars.ToCharArray();

                            // Loop thru each string to add the Fee Type to collection
                            foreach (string s in aryFeeTypeKeys)
                            {
                                // Exclude null entries
                                if (s.IndexOfAny(NumberCharArray) > -1)
                                {
                                    // Get the FeeType by key
                                    IFeeType ft = (IFeeType)NewComponent("Welririx.CDR.CodeEnforcement.FeeType", CurrentUser);

                                    if (ft != null)
                                    {
                                        ft.FeeTypeKey = int.Parse(s);
                                        if (ft.FeeTypeKey > 1)
                                        {
                                            // Add full val
                                            ft.LoadByKey();
                                            // Add, not AddUnique, so this assumes the collection
                                            // is empty, as SetDefaultValues leaves it.
                                            feeTypeColl.Add(ft);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                SetControlValue("ebNumOfRec", m_RecalcFeeConfig.nNumOfRecsToCommit.ToString());
            }

            return rRet;
        }

    }
    #endregion CaseRecalculateFeeTaskControlApplet Class
}
