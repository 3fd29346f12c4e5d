/*
 * Reads, writes, searches and deletes items and projects in an OLE DB database, where one item is
 * spread over TBITEMS and the child tables TBDESCRIPTIONS, TBENGINEINFO, TBSTDVATINFO, TBVATINFO
 * and TBPERSONALINFO, all keyed by the item id. Each public method opens its own connection from
 * GetConnectionString and closes it in a finally block. GetItem assembles an Item from all these
 * tables. UpdateItem rewrites them in one transaction, storing a per-country VAT row only where a
 * country differs from the item's standard values. Project methods work on TBPROJECT, which groups
 * items through ITM_ProjectID. The search methods funnel into SearchItem, and new row ids come
 * from GetMaxIDForDatabaseTable as the current maximum plus one.
 */
using System;
using System.Data;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.OleDb;
using System.Collections;
using System.Collections.Generic;

namespace Galmelia.Engine.Items
{
    /// <summary>
    /// The only state kept between calls is the connection string; every query builds its SQL text
    /// by concatenation and runs on a connection that lives for that one call.
    /// </summary>
    public class ItemDataModule
    {
        #region Constructors & members

        /// <summary>
        /// An empty value makes GetConnectionString build a string from the DataFolder and
        /// DataBaseType app settings instead.
        /// </summary>
        private String m_ConnectionString = String.Empty;

        public ItemDataModule()
        {
            // The entry is read only when an "Items" connection string is configured; otherwise
            // the field stays empty and the app-settings fallback applies.
            if (ConfigurationManager.ConnectionStrings["Items"] != null)
            {
                m_ConnectionString = ConfigurationManager.ConnectionStrings["Items"].ConnectionString;
            }
        }

        public ItemDataModule(String connectionString)
        {
            // Null is mapped to the empty string so that the Length check in GetConnectionString
            // never meets null and falls back to app settings.
            if (connectionString != null)
            {
                m_ConnectionString = connectionString;
            }
            else
            {
                m_ConnectionString = String.Empty;
            }
        }

        #endregion

        #region Interface 
        /// <summary>
        /// this method returns a item object for a item index that is stored in
        /// the data base. the values stored there will be used to fill the
        /// item.
        /// </summary>
        public Item GetItem(int itemID, bool MakeMissingVATRatesStandard)
        {
            // The item is filled table by table in a fixed order, and the per-country pass depends
            // on that order. Returns null when TBITEMS has no row for the id; otherwise it returns
            // the filled item even if every child table is empty.
            Item itemValue = new Item();

            OleDbConnection cn = new OleDbConnection(GetConnectionString(true));
            cn.Open();
            try
            {
                OleDbCommand cm = cn.CreateCommand();

                // Both calls run before any column is copied in, so whatever they set is the base
                // that the reads below overwrite.
                itemValue.ClearAllData();
                itemValue.SetAllFieldsEnabled(true);

                OleDbDataReader dr;
                String sel;
                sel = "Select * From TBITEMS Where ITM_ID=" + itemID.ToString() + ";";
                cm.CommandText = sel;
                dr = cm.ExecuteReader();

                // Read moves to the first row, and HasRows tells whether the id matched at all;
                // without a match the method returns null.
                dr.Read();
                if (dr.HasRows)
                {
                    itemValue.ItemCode = Data.DataReaderUtils.GetIntegerFromDataReader(dr, "ITM_ID");
                    itemValue.IntrastatCode = Data.DataReaderUtils.GetStringFromDataReader(dr, "ITM_IntrastatCode");
                    itemValue.VATATID = Data.DataReaderUtils.GetIntegerFromDataReader(dr, "ITM_GalmeliaID");
                    itemValue.TaricCode = Data.DataReaderUtils.GetStringFromDataReader(dr, "ITM_TaricCode");
                    itemValue.CPCCode = Data.DataReaderUtils.GetStringFromDataReader(dr, "ITM_CPC");
                    itemValue.LocalCode = Data.DataReaderUtils.GetStringFromDataReader(dr, "ITM_LocalCode");
                    Double dta_date;
                    // The column holds an OLE Automation date number, where the whole part counts
                    // days and the fraction is the time of day, so a fraction of 0.5 adds 12
                    // hours.
                    dta_date = Data.DataReaderUtils.GetDoubleFromDataReader(dr, "ITM_StartDate");
                    itemValue.SetStartDate(DateTime.FromOADate(dta_date));

                    // Only 1 marks the item as out of VAT; 0 or any other value keeps it inside
                    // VAT, which matches the '1' and '0' that UpdateItem writes.
                    if (Data.DataReaderUtils.GetIntegerFromDataReader(dr, "ITM_TaxType") == 1)
                    {
                        itemValue.OutOfVAT = true;
                    }
                    else
                    {
                        itemValue.OutOfVAT = false;
                    }
                    itemValue.Notes = Data.DataReaderUtils.GetStringFromDataReader(dr, "ITM_Notes");
                }
                else
                {
                    // Returning here skips every child table; the finally block still closes the
                    // connection.
                    return null;
                }
                // The command cannot run another query while its reader is open, so each reader is
                // closed before cm gets new text.
                dr.Close();

                sel = "select * From TBDESCRIPTIONS Where OMS_ItemID=" + itemID.ToString() + ";";
                cm.CommandText = sel;
                dr = cm.ExecuteReader();
                while (dr.Read())
                {
                    // Each description row carries its own language id, cast to LanguageValue, and
                    // supplies the item name for that language.
                    Globalization.Language itemLanguage = new Galmelia.Globalization.Language((Globalization.Enums.LanguageValue)Data.DataReaderUtils.GetIntegerFromDataReader(dr, "OMS_LanguageID"));
                    itemValue.SetItemName(Data.DataReaderUtils.GetStringFromDataReader(dr, "OMS_TextUni"), itemLanguage);
                }
                dr.Close();

                sel = "Select * From TBENGINEINFO Where ENF_ItemID=" + itemID.ToString() + ";";
                cm.CommandText = sel;
                dr = cm.ExecuteReader();

                // With several rows for the item, each one overwrites the three parameters, so the
                // last row read wins. UpdateItem keeps at most one row per item.
                while (dr.Read())
                {
                    itemValue.EngineParameter1 = Data.DataReaderUtils.GetStringFromDataReader(dr, "ENF_ParameterCode1");
                    itemValue.EngineParameter2 = Data.DataReaderUtils.GetStringFromDataReader(dr, "ENF_ParameterCode2");
                    itemValue.EngineParameter3 = Data.DataReaderUtils.GetStringFromDataReader(dr, "ENF_ParameterCode3");
                }
                dr.Close();

                sel = "Select * From TBSTDVATINFO Where STD_ItemID=" + itemID.ToString() + ";";
                cm.CommandText = sel;
                dr = cm.ExecuteReader();
                // Only the first row is read. Codes 1 and 2 map to true and false; any other code
                // leaves the property untouched.
                if (dr.HasRows)
                {
                    dr.Read();
                    if (Data.DataReaderUtils.GetIntegerFromDataReader(dr, "STD_Good") == 1)
                    {
                        itemValue.StandardValueIsGood = true;
                    }
                    else if (Data.DataReaderUtils.GetIntegerFromDataReader(dr, "STD_Good") == 2)
                    {
                        itemValue.StandardValueIsGood = false;
                    }

                    itemValue.StandardValueVATCode = Data.DataReaderUtils.GetStringFromDataReader(dr, "STD_VATRate");

                    if (Data.DataReaderUtils.GetIntegerFromDataReader(dr, "STD_VATWarehouse") == 1)
                    {
                        itemValue.StandardValueVATWarehouse = true;
                    }
                    else if (Data.DataReaderUtils.GetIntegerFromDataReader(dr, "STD_VATWarehouse") == 2)
                    {
                        itemValue.StandardValueVATWarehouse = false;
                    }
                    // The standard deductible VAT, import duty, excise duty and excise product are
                    // set here as constants rather than read from the row. UpdateItem writes the
                    // same constants (100, 0 and 0) to this table.
                    itemValue.StandardValueDeductibleVAT = 100;
                    itemValue.StandardValueImportDuty = 0;

                    itemValue.StandardValueExciseDuty = 0;
                    itemValue.StandardValueExciseDutyProduct = new ExciseProduct(Engine.Items.Enums.ExciseProductValue.apNone);
                }
                dr.Close();


                // This runs before the TBVATINFO rows are applied, so a stored INF_VATRate for a
                // country replaces whatever this loop set for it. Only the code "U" is turned into
                // "S".
                if (MakeMissingVATRatesStandard)
                {
                    foreach (Core.Enums.CountryValue cen in Enum.GetValues(typeof(Core.Enums.CountryValue)))
                    {
                        Core.Country cy = new Core.Country(cen);
                        if (itemValue.GetVATCode(cy) == "U")
                        {
                            itemValue.SetVATCode(cy, "S");
                        }
                    }
                }

                sel = "Select * From TBVATINFO Where INF_ItemID=" + itemID.ToString() + ";";
                cm.CommandText = sel;
                dr = cm.ExecuteReader();
                {
                    while (dr.Read())
                    {
                        // The country id is cast straight to CountryValue, and the column name
                        // INF_CountyID is used as the table defines it.
                        Core.Country countryItem = new Core.Country((Core.Enums.CountryValue)Data.DataReaderUtils.GetIntegerFromDataReader(dr, "INF_CountyID"));

                        // 1 sets the country as good, 2 as not good; any other value makes no
                        // call.
                        if (Data.DataReaderUtils.GetIntegerFromDataReader(dr, "INF_Good") == 1)
                        {
                            itemValue.SetIsGood(countryItem, true);
                        }
                        else if (Data.DataReaderUtils.GetIntegerFromDataReader(dr, "INF_Good") == 2)
                        {
                            itemValue.SetIsGood(countryItem, false);
                        }

                        itemValue.SetVATCode(countryItem, Data.DataReaderUtils.GetStringFromDataReader(dr, "INF_VATRate"));
                        
                        Double dec;
                        // The float column is widened to double and rounded to two decimals, so
                        // 12.3456 becomes 12.35. Deductible VAT and import duty below go through
                        // the same steps.
                        dec = Convert.ToDouble(Data.DataReaderUtils.GetFloatFromDataReader(dr, "INF_ExciseDuty"));
                        dec = Math.Round(dec, 2);
                        itemValue.SetExciseDuty(countryItem, dec);

                        //  ExciseDutyProduct ,
                        itemValue.SetExciseDutyProduct(countryItem, new ExciseProduct((Engine.Items.Enums.ExciseProductValue)Data.DataReaderUtils.GetIntegerFromDataReader(dr, "INF_ExciseDutyProduct")));

                        dec = Convert.ToDouble(Data.DataReaderUtils.GetFloatFromDataReader(dr, "INF_DeductibleVAT"));
                        dec = Math.Round(dec, 2);
                        itemValue.SetDeductibleVAT(countryItem, dec);

                        // Unlike the standard row, any value other than 1, including 2, means
                        // false here.
                        if (Data.DataReaderUtils.GetIntegerFromDataReader(dr, "INF_VATWarehouse") == 1)
                        {
                            itemValue.SetVATWarehouse(countryItem, true);
                        }
                        else
                        {
                            itemValue.SetVATWarehouse(countryItem, false);
                        }

                        dec = Convert.ToDouble(Data.DataReaderUtils.GetFloatFromDataReader(dr, "INF_ImportDuty"));
                        dec = Math.Round(dec, 2);
                        itemValue.SetImportDuty(countryItem, dec);

                        itemValue.SetExtraInformation1(countryItem, Data.DataReaderUtils.GetStringFromDataReader(dr, "INF_ExtraInformation1"));
                    }
                    dr.Close();
                    
                    sel = "Select * From TBPERSONALINFO Where PIN_ItemID=" + itemID.ToString() + ";";
                    cm.CommandText = sel;
                    dr = cm.ExecuteReader();

                    // The price is reset so an item without a TBPERSONALINFO row reports 0.0.
                    // UpdateItem treats 0.0 as having no personal info and deletes the row.
                    itemValue.Price = 0.0;
                    while (dr.Read())
                    {
                        itemValue.Price = Data.DataReaderUtils.GetDoubleFromDataReader(dr, "PIN_Price");
                        // An empty currency text falls back to EUR; any other text goes to the
                        // Currency constructor as it is. With several rows, the last row wins for
                        // price, currency and unit.
                        if (Data.DataReaderUtils.GetStringFromDataReader(dr, "PIN_Currency") == "")
                        {
                            itemValue.CurrencyUsed = new Galmelia.Core.Currency(Galmelia.Core.Enums.CurrencyValue.cuEUR);
                        }
                        else
                        {
                            itemValue.CurrencyUsed = new Galmelia.Core.Currency(Data.DataReaderUtils.GetStringFromDataReader(dr, "PIN_Currency"));
                        }
                        itemValue.Unit = Data.DataReaderUtils.GetStringFromDataReader(dr, "PIN_Unit");
                    }
                }
            }
            finally
            {
                cn.Close();
            }


            return itemValue;
        }

        /// <summary>
        /// Tries each project in array order and loads the first match with missing VAT rates
        /// turned into "S". Returns null when no project matches or the array is empty; projectIds
        /// must not be null because its Length is read.
        /// </summary>
        public Item GetItemByName(String itemName, int[] projectIds)
        {
            for (int i = 0; i < projectIds.Length; i++)
            {
                int itemID = GetItemID(projectIds[i], itemName);
                // GetItemID returns -1 when nothing matches, so only a positive id counts as
                // found.
                if(itemID>0)
                {
                    return this.GetItem(itemID, true);
                }
            }
            return null;
        }

        /// <summary>
        /// Looks for an item in the given project whose description text, in any language, matches
        /// the name. Returns -1 when nothing matches.
        /// </summary>
        public int GetItemID(int projectID, String itemName)
        {
            String select = "";
            int id = -1;

            select = "SELECT TBITEMS.ITM_ID ";
            select = select + "FROM TBITEMS INNER JOIN TBDESCRIPTIONS ON TBITEMS.ITM_ID = TBDESCRIPTIONS.OMS_ItemID ";
            select = select + "WHERE (((TBITEMS.ITM_ProjectID)= " + projectID.ToString() + " ) AND ((TBDESCRIPTIONS.OMS_TextUni) LIKE ";
            // The name goes through ConvertToSQLHarmlessString and is compared with LIKE. No
            // wildcard characters are added around it.
            select = select + "'" + Common.ConvertEx.ConvertToSQLHarmlessString(itemName) + "'));";

            OleDbConnection cn = new OleDbConnection(GetConnectionString(true));
            cn.Open();
            try
            {
                OleDbCommand cm = cn.CreateCommand();
                cm.CommandText = select;
                using (OleDbDataReader dr = cm.ExecuteReader())
                {
                    if (dr.HasRows)
                    {
                        // When several rows match, for example the same text in two languages or
                        // on two items, the first row the database returns decides the id.
                        dr.Read(); //only one item can be prsent here
                        id = Data.DataReaderUtils.GetIntegerFromDataReader(dr, "ITM_ID");
                    }
                }
            }
            finally
            {
                cn.Close();
            }
            return id;
        }

        /// <summary>
        /// Forwards with mustStartWithSearchTerm false, so the search looks for descriptions that
        /// contain the term.
        /// </summary>
        public String GetItemList(int ProjectID, int LanguageID, int MaxItems, String SearchTerm, bool includeTutorial)
        {
            return this.GetItemList(ProjectID, LanguageID, MaxItems, SearchTerm, false, includeTutorial);
        }

        /// <summary>
        /// Forwards with typeItemsCodeInFront false, so the code follows the name in labels.
        /// </summary>
        public String GetItemList(int ProjectID, int LanguageID, int MaxItems, String SearchTerm, bool mustStartWithSearchTerm, bool includeTutorial)
        {
            return this.GetItemList(ProjectID, LanguageID, MaxItems, SearchTerm, mustStartWithSearchTerm, includeTutorial, false);
        }

        /// <summary>
        /// Renders the FillItems result as XML text. For example, one row with name Bread and id 42
        /// gives
        /// &lt;ItemList&gt;&lt;Item&gt;&lt;Name&gt;Bread&lt;/Name&gt;&lt;ID&gt;42&lt;/ID&gt;&lt;/Item&gt;&lt;/ItemList&gt;,
        /// and no rows give &lt;ItemList&gt;&lt;/ItemList&gt;.
        /// </summary>
        public String GetItemList(int ProjectID, int LanguageID, int MaxItems, String SearchTerm, bool mustStartWithSearchTerm, bool includeTutorial, bool typeItemsCodeInFront)
        {
            DataView dv = (DataView)this.FillItems(ProjectID, LanguageID, MaxItems, SearchTerm, mustStartWithSearchTerm, includeTutorial, typeItemsCodeInFront);

            // Reads the rows of the underlying table in the order SearchItem added them, not
            // through the view.
            DataTable dt = dv.Table;
            DataRow dr;
            String TextSearchResult = "<ItemList>";
            // The counter runs from 1 to the row count, so the row index is i - 1.
            for (int i = 1; i <= dt.Rows.Count; i++)
            {
                dr = dt.Rows[i - 1];
                TextSearchResult += "<Item>";
                TextSearchResult += "<Name>";
                // Columns 0 and 1 are ItemName and ItemIndex as created by SearchItem. Each value
                // passes through CheckXMLData before it is embedded.
                TextSearchResult += Common.ConvertEx.CheckXMLData(dr.ItemArray.GetValue(0).ToString());
                TextSearchResult += "</Name>";
                TextSearchResult += "<ID>";
                TextSearchResult += Common.ConvertEx.CheckXMLData(dr.ItemArray.GetValue(1).ToString());
                TextSearchResult += "</ID>";
                TextSearchResult += "</Item>";
            }
            TextSearchResult += "</ItemList>";
            return TextSearchResult;
        }

        /// <summary>
        /// Saves the item and all of its child rows in one transaction. Returns false after a
        /// rollback, and true after a commit. It also returns true when itemValue is null or
        /// projectID is not positive, because then nothing runs. Exceptions from opening the
        /// connection or starting the transaction are not caught here.
        /// </summary>
        public bool UpdateItem(Item itemValue, int projectID)
        {
            bool result = true;

            if (itemValue != null && projectID > 0)
            {
                OleDbConnection cn = new OleDbConnection(GetConnectionString(true));
                cn.Open();
                try
                {
                    OleDbTransaction trans = cn.BeginTransaction();

                    try
                    {
                        OleDbCommand cm = cn.CreateCommand();
                        // While a local transaction is pending, a command on that connection must
                        // be enlisted in it, or the execution is refused.
                        cm.Transaction = trans;

                        OleDbDataReader dr;

                        String update;
                        int id = itemValue.ItemCode;
                        bool itemExists = false;

                        //added to prevent potential duplicates:
                        if (id > 0)
                        {
                            // The existence check means that a positive ItemCode missing from
                            // TBITEMS is not updated in place; that item is treated as new and
                            // gets a fresh id.
                            update = "SELECT TBITEMS.ITM_ID FROM TBITEMS WHERE (((TBITEMS.ITM_ID)=" + id.ToString() + "));";

                            cm.CommandText = update;
                            using (dr = cm.ExecuteReader())
                            {
                                if (dr.HasRows)
                                {
                                    itemExists = true;
                                }
                            }

                            dr.Close();
                        }

                        if (!itemExists)
                        {
                            // The new id is the highest ITM_ID plus one, so 41 gives 42 and an
                            // empty table gives 1. It is written back to itemValue before the
                            // commit, so after a rollback the object still holds the new id.
                            id = GetMaxIDForDatabaseTable(cn, trans, "TBITEMS", "ITM_ID", "") + 1;
                            itemValue.ItemCode = id;

                            // Only the key and the project are inserted; the update below fills
                            // the other columns for both new and existing items. ITM_ProjectID is
                            // therefore set only for new items, and existing items keep their
                            // project.
                            update = "Insert Into TBITEMS (ITM_ID, ITM_ProjectID) ";
                            update = update + "Values (" + id.ToString() + ", " + projectID.ToString() + ");";
                            cm.CommandText = update;
                            cm.ExecuteNonQuery();
                        }

                        update = "Update TBITEMS Set ITM_GalmeliaID = " + itemValue.VATATID + ", ";
                        update = update + "ITM_IntrastatCode = '" + Common.ConvertEx.ConvertToSQLHarmlessString(itemValue.IntrastatCode) + "', ";
                        update = update + "ITM_TaricCode = '" + Common.ConvertEx.ConvertToSQLHarmlessString(itemValue.TaricCode) + "', ";
                        update = update + "ITM_CPC = '" + Common.ConvertEx.ConvertToSQLHarmlessString(itemValue.CPCCode) + "', ";
                        update = update + "ITM_LocalCode = '" + Common.ConvertEx.ConvertToSQLHarmlessString(itemValue.LocalCode) + "', ";

                        if (itemValue.OutOfVAT)
                        {
                            // 1 marks the item as out of VAT and 0 as inside VAT, matching how
                            // GetItem reads ITM_TaxType.
                            update = update + "ITM_TaxType = '1'";
                        }
                        else
                        {
                            update = update + "ITM_TaxType = '0'";
                        }

                        update = update + ", ITM_Notes = '" + Common.ConvertEx.ConvertToSQLHarmlessString(itemValue.Notes) + "'";

                        update = update + " Where ITM_ID = " + id.ToString() + ";";

                        cm.CommandText = update;
                        cm.ExecuteNonQuery();

                        // Descriptions are replaced wholesale: all rows are deleted, then one row
                        // is inserted for each language whose name is not empty.
                        update = "Delete from TBDESCRIPTIONS where OMS_ItemID=" + id.ToString();
                        cm.CommandText = update;
                        cm.ExecuteNonQuery();

                        foreach (Galmelia.Globalization.Enums.LanguageValue cen1 in Enum.GetValues(typeof(Galmelia.Globalization.Enums.LanguageValue)))
                        {
                            Galmelia.Globalization.Language itemLanguage = new Galmelia.Globalization.Language(cen1);
                            String itemName = itemValue.GetItemName(itemLanguage);
                            String itemShortText = "";

                            // Null or empty names are skipped, so clearing a language's name
                            // removes its description row.
                            if (itemName != null && itemName != "")
                            {
                                itemName = Common.ConvertEx.ConvertToSQLHarmlessString(itemName);

                                update = "Insert Into TBDESCRIPTIONS (OMS_TextUni, OMS_ShortText, OMS_OfficialText, ";
                                update = update + "OMS_LanguageID, OMS_ItemID) Values ('";
                                update = update + itemName + "', '";
                                // OMS_ShortText gets the first 50 characters of the escaped name,
                                // so a 60-character name is cut to 50. The cut counts characters
                                // after escaping. OMS_OfficialText gets the empty itemShortText.
                                if (itemName.Length > 50)
                                {
                                    update = update + itemName.Substring(0, 50);
                                }
                                else
                                {
                                    update = update + itemName;
                                }
                                update = update + "', '" + itemShortText + "', '";
                                // The language id is written as quoted text, while the item id is
                                // written as a number.
                                update = update + ((int)itemLanguage.Value).ToString() + "', " + id.ToString() + ");";

                                cm.CommandText = update;
                                cm.ExecuteNonQuery();
                            }
                        }

                        // Engine info follows the same replace pattern. The row is recreated only
                        // when at least one parameter is non-empty, so with all three empty no row
                        // remains and GetItem assigns no engine parameters.
                        update = "Delete From TBENGINEINFO Where ENF_ItemID = " + id.ToString() + ";";
                        cm.CommandText = update;
                        cm.ExecuteNonQuery();

                        if (itemValue.EngineParameter1 != "" || itemValue.EngineParameter2 != "" || itemValue.EngineParameter3 != "")
                        {
                            // ENF_ID is the table maximum plus one. The update that follows
                            // selects by ENF_ItemID, which hits only the new row because the
                            // delete above removed the item's older rows.
                            int maxEngineParameter = GetMaxIDForDatabaseTable(cn, trans, "TBENGINEINFO", "ENF_ID", "") + 1;

                            update = "Insert Into TBENGINEINFO (ENF_ID, ENF_ItemID) ";
                            update = update + "Values (" + maxEngineParameter.ToString() + ", " + id.ToString() + ");";
                            cm.CommandText = update;
                            cm.ExecuteNonQuery();

                            update = "Update TBENGINEINFO Set ENF_ParameterCode1 = '" + Common.ConvertEx.ConvertToSQLHarmlessString(itemValue.EngineParameter1) + "', ";
                            update = update + "ENF_ParameterCode2 = '" + Common.ConvertEx.ConvertToSQLHarmlessString(itemValue.EngineParameter2) + "', ";
                            update = update + "ENF_ParameterCode3 = '" + Common.ConvertEx.ConvertToSQLHarmlessString(itemValue.EngineParameter3) + "' ";
                            update = update + "Where (ENF_ItemID = " + id.ToString() + ");";
                            cm.CommandText = update;
                            cm.ExecuteNonQuery();
                        }

                        // These locals are the standard that every country is compared with below.
                        // StdVATRate is later replaced by the computed code, and StdVATWarehouse
                        // is later set to 0.
                        String StdVATRate = "S";
                        //standard rate
                        Double StdDeductibleVAT = 100.0;
                        Double StdExciseDuty = 0.0;
                        ExciseProduct StdExciseDutyProduct = new ExciseProduct(Galmelia.Engine.Items.Enums.ExciseProductValue.apNone);
                        Double StdImportDuty = 0.0;
                        int StdVATWarehouse = 1;
                        bool StdUpdate;
                        int StdIsGood;

                        // Rows are counted first, and an empty row is inserted when none exists,
                        // so a single Update statement serves both new and existing items.
                        update = "Select Count(STD_ITEMID) as RwCnt From TBSTDVATINFO Where STD_ITEMID = " + id.ToString() + ";";
                        cm.CommandText = update;
                        dr = cm.ExecuteReader();

                        bool newRecord = false;
                        dr.Read();
                        if (Data.DataReaderUtils.GetIntegerFromDataReader(dr, "RwCnt") == 0)
                            newRecord = true;
                        dr.Close();
                        if (newRecord)
                        {
                            update = "Insert Into TBSTDVATINFO (STD_ItemID) Values (" + id.ToString() + ")";
                            cm.CommandText = update;
                            cm.ExecuteNonQuery();
                        }
                        String[] updateFields = new String[6];

                        // The standard good flag is stored as 1 for true and 2 for false, the
                        // codes GetItem reads back.
                        StdIsGood = 0;
                        if (itemValue.ComputeStandardValueIsGood()) StdIsGood = 1;

                        switch (StdIsGood)
                        {
                            case 0:
                                updateFields[0] = "2";
                                break;
                            case 1:
                                updateFields[0] = "1";
                                break;
                        }

                        StdVATRate = itemValue.ComputeStandardValueVATCode();
                        updateFields[1] = StdVATRate;

                        // Warehouse, import duty, excise duty and deductible VAT are written as 2,
                        // 0, 0 and 100 whatever the item holds. Because StdVATWarehouse is 0, any
                        // country whose warehouse flag is true counts as different below.
                        StdVATWarehouse = 0;
                        updateFields[2] = "2";
                        updateFields[3] = "0";
                        updateFields[4] = "0";
                        updateFields[5] = "100";

                        update = "Update TBSTDVATInfo Set STD_Good = " + updateFields[0] + ", ";
                        // OleDb binds ? markers by position and ignores the parameter name. A null
                        // VAT code is sent as an empty string. The collection is cleared before
                        // and after so that later statements without a marker don't carry the
                        // parameter.
                        update = update + "STD_VATRate = ?, ";
                        update = update + "STD_VATWarehouse = " + updateFields[2] + ", ";
                        update = update + "STD_ImportDuty = " + updateFields[3] + ", ";
                        update = update + "STD_ExciseDuty = " + updateFields[4] + ", ";
                        update = update + "STD_DeductibleVAT = " + updateFields[5] + " ";
                        update = update + "Where (STD_ItemID = " + id.ToString() + ");";


                        cm.CommandText = update;
                        cm.Parameters.Clear();
                        cm.Parameters.AddWithValue("@STD_VATRate", updateFields[1] ?? String.Empty);
                        cm.ExecuteNonQuery();
                        cm.Parameters.Clear();

                        // Per-country rows are replaced wholesale; the loop below inserts only the
                        // countries that differ.
                        update = "Delete from TBVATINFO where (INF_ItemID = " + id.ToString() + ");";
                        cm.CommandText = update;
                        cm.ExecuteNonQuery();

                        // For each CountryValue, seven checks compare the country with the
                        // standard. For example, with standard "S" and a country code "R", a row
                        // is written for that country. A country that matches on every check gets
                        // no row, and GetItem then applies no per-country values for it.
                        foreach (Core.Enums.CountryValue cen in Enum.GetValues(typeof(Core.Enums.CountryValue)))
                        {
                            StdUpdate = false;

                            Core.Country cm1 = new Core.Country(cen);

                            int ChangeIsGood = 0;
                            if (itemValue.GetIsGood(cm1)) ChangeIsGood = 1;

                            if (StdIsGood != ChangeIsGood)
                            {
                                StdUpdate = true;
                            }

                            // Strings are compared exactly, so a null country code counts as
                            // different from a non-null StdVATRate.
                            if (StdVATRate != itemValue.GetVATCode(cm1))
                            {
                                StdUpdate = true;
                            }

                            int ChangeVATWarehouse = 0;
                            if (itemValue.GetVATWarehouse(cm1)) ChangeVATWarehouse = 1;

                            if (StdVATWarehouse != ChangeVATWarehouse)
                            {
                                StdUpdate = true;
                            }

                            // Doubles are compared for exact equality, so 99.999 against 100.0
                            // counts as different.
                            if (StdImportDuty != itemValue.GetImportDuty(cm1))
                            {
                                StdUpdate = true;
                            }

                            if (StdDeductibleVAT != itemValue.GetDeductibleVAT(cm1))
                            {
                                StdUpdate = true;
                            }

                            if (StdExciseDuty != itemValue.GetExciseDuty(cm1))
                            {
                                StdUpdate = true;
                            }
                            // The excise product counts as different only when this call returns a
                            // product that is not null and not equal to apNone.
                            ExciseProduct cp = itemValue.GetExciseDutyProductIfDifferent(cm1, StdExciseDutyProduct.Value);
                            if (cp != null && !StdExciseDutyProduct.Equals(cp))
                            {
                                StdUpdate = true;
                            }

                            //save only if they differ from the standard
                            if (StdUpdate)
                            {
                                update = "Insert into TBVATInfo (INF_ItemID, INF_CountyID, INF_Good, INF_VATRate, INF_ExciseDuty, ";
                                update = update + "INF_ExciseDutyProduct, INF_DeductibleVAT, INF_ImportDuty, INF_VATWarehouse, INF_ExtraInformation1) ";
                                update = update + "values (";
                                // Values follow the column list: item, country, good (1 or 2), the
                                // VAT rate as the ? parameter, excise duty, excise product,
                                // deductible VAT, import duty, warehouse (1 or 2) and extra
                                // information. Doubles are formatted with 4 decimals, while
                                // GetItem rounds them to 2 when reading.
                                update = update + id.ToString() + ", " + ((int)cm1.Value).ToString() + ", ";
                                if (itemValue.GetIsGood(cm1))
                                {
                                    update = update + "1, ";
                                }
                                else
                                {
                                    update = update + "2, ";
                                }
                                update = update + "?, ";
                                update = update + Galmelia.Common.ConvertEx.DoubleToSQLStr(itemValue.GetExciseDuty(cm1), 4) + ", ";
                                update = update + ((int)itemValue.GetExciseDutyProduct(cm1).Value).ToString() + ", ";
                                update = update + Galmelia.Common.ConvertEx.DoubleToSQLStr(itemValue.GetDeductibleVAT(cm1), 4) + ", ";
                                update = update + Galmelia.Common.ConvertEx.DoubleToSQLStr(itemValue.GetImportDuty(cm1), 4) + ", ";
                                // The warehouse flag is written as 1 for true and 2 for false;
                                // GetItem reads any value other than 1 as false.
                                if (itemValue.GetVATWarehouse(cm1))
                                {
                                    update = update + "1";
                                }
                                else
                                {
                                    update = update + "2";
                                }
                                update = update + ", '" + Galmelia.Common.ConvertEx.ConvertToSQLHarmlessString(itemValue.GetExtraInformation1(cm1)) + "'";
                                update = update + ");";

                                cm.CommandText = update;
                                cm.Parameters.Clear();
                                cm.Parameters.AddWithValue("@INF_VATRate", itemValue.GetVATCode(cm1) ?? String.Empty);
                                cm.ExecuteNonQuery();
                                cm.Parameters.Clear();
                            }

                            // This block sits inside the country loop, so it runs once per
                            // country. The first pass creates the row if it is missing, and later
                            // passes update it with the same values. A price of 0.0 deletes the
                            // row instead, matching the default in GetItem.
                            if (itemValue.Price != 0.0)
                            {
                                bool newPurchaseItem = false;

                                update = "Select Count(PIN_ITEMID) as RwCnt From TBPERSONALINFO Where PIN_ITEMID = " + id.ToString() + ";";
                                cm.CommandText = update;
                                dr = cm.ExecuteReader();

                                dr.Read();

                                if (Data.DataReaderUtils.GetIntegerFromDataReader(dr, "RwCnt") == 0)
                                    newPurchaseItem = true;
                                dr.Close();

                                if (newPurchaseItem)
                                {
                                    update = "Insert Into TBPERSONALINFO (PIN_ItemID) Values (" + id.ToString() + ")";
                                    cm.CommandText = update;
                                    cm.ExecuteNonQuery();
                                }

                                update = "Update TBPERSONALINFO Set PIN_Price = " + Galmelia.Common.ConvertEx.DoubleToSQLStr(itemValue.Price, 4) + ", ";
                                update = update + "PIN_Unit = '" + Common.ConvertEx.ConvertToSQLHarmlessString(itemValue.Unit) + "', ";
                                update = update + "PIN_Currency = ? ";
                                update = update + "Where (PIN_ItemID = " + id.ToString() + ");";

                                cm.CommandText = update;
                                cm.Parameters.Clear();
                                // The currency text goes in as a parameter; a null text becomes
                                // empty, which GetItem reads back as EUR.
                                cm.Parameters.AddWithValue("@PIN_Currency", itemValue.CurrencyUsed.GetCurrencyText() ?? String.Empty);
                                cm.ExecuteNonQuery();
                                cm.Parameters.Clear();
                            }
                            else
                            {
                                update = "Delete From TBPERSONALINFO WHERE PIN_ItemID = " + id.ToString() + ";";
                                cm.CommandText = update;
                                cm.ExecuteNonQuery();
                            }
                        }

                        trans.Commit();
                    }
                    catch
                    {
                        result = false;
                        trans.Rollback();
                    }
                }
                finally
                {
                    cn.Close();
                }

            }
            return result;
        }

        /// <summary>
        /// A constructor or configured string takes precedence. Otherwise the string is built from
        /// the DataFolder and DataBaseType app settings. Every caller in this class passes true.
        /// </summary>
        public String GetConnectionString(bool UseSQlProvider)
        {
            if (m_ConnectionString.Length > 0)
            {
                return m_ConnectionString;
            }
            else
            {
                String dataFolder = String.Empty;

                // DataFolder must end with a path separator, since the database path is appended
                // to it directly.
                if (!String.IsNullOrEmpty(System.Configuration.ConfigurationManager.AppSettings.Get("DataFolder")))
                {
                    dataFolder = System.Configuration.ConfigurationManager.AppSettings.Get("DataFolder");
                }
                else
                {
                    dataFolder = "c:\\program files\\VAT Applications\\GalmeliaData\\";
                }

                int db_Type = GetDatabaseType();

                switch (db_Type)
                {
                    case 0:
                        // Type 0 points the Jet OLE DB provider at Items\Items.mdb under the data
                        // folder.
                        return "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + dataFolder + "Items\\Items.mdb;Persist Security Info=False";
                    case 1:
                        // Type 1 uses the Items catalog on the local server with Windows
                        // authentication. Only the true branch includes a Provider keyword, which
                        // an OleDbConnection needs.
                        if (UseSQlProvider)
                        {
                            return "Provider=SQLOLEDB;Data Source=localhost;Initial Catalog=Items;Integrated Security=SSPI;";
                        }
                        else
                        {
                            return "Data Source=localhost;Initial Catalog=Items;Integrated Security=SSPI;";
                        }
                    default:
                        // Any other type yields an empty string, so opening a connection with it
                        // fails.
                        return "";
                }
            }
        }

        private int GetDatabaseType()
        {
            // A missing setting is read as null, and Convert.ToInt16 turns null into 0, which
            // selects type 0. A non-numeric value throws FormatException.
            return Convert.ToInt16(ConfigurationManager.AppSettings.Get("DataBaseType"));
        }

        /// <summary>
        /// Returns the largest value in the column, or 0 when the table is empty or the column
        /// holds only nulls; callers add 1 to get a new id. The conditions text is inserted into
        /// the WHERE clause as written, and an empty string means no filter. A null transaction
        /// leaves the command unenlisted, as AddNewProject needs.
        /// </summary>
        private int GetMaxIDForDatabaseTable(OleDbConnection dbconn, OleDbTransaction trans, String databaseTable, String maxIDColumn, String conditions)
        {
            OleDbCommand cm = dbconn.CreateCommand();

            if (trans != null)
            {
                cm.Transaction = trans;
            }

            String command = "SELECT max(" + databaseTable + "." + maxIDColumn.ToString() + ") as MaxID ";
            command = command + "FROM " + databaseTable;

            if (conditions != "")
            {
                command = command + " WHERE (" + conditions + ");";
            }

            cm.CommandText = command;
            OleDbDataReader dr = cm.ExecuteReader();

            // An aggregate query returns one row even on an empty table, holding NULL, so IsDBNull
            // is what separates the empty case. GetInt32 expects the column to be a 32-bit
            // integer.
            dr.Read();

            try
            {
                if (dr.HasRows)
                {
                    if (!dr.IsDBNull(0))
                    {
                        return dr.GetInt32(0);
                    }
                    else
                    {
                        return 0;
                    }
                }
                else
                {
                    return 0;
                }
            }
            finally
            {
                dr.Close();
            }
        }

        /// <summary>
        /// Deletes the item row and its child rows in one transaction and returns true only after
        /// the commit. An id with no rows still commits and returns true, since deleting zero rows
        /// is no error. A null ItemValue fails inside the inner try, which rolls back and returns
        /// false. TBTAXES is not touched here, unlike in DeleteAllItems.
        /// </summary>
        public bool DeleteItem(Item ItemValue)
        {
            bool result = false;

            OleDbConnection cn = new OleDbConnection(GetConnectionString(true));
            cn.Open();

            try
            {
                OleDbTransaction trans = cn.BeginTransaction();

                try
                {
                    OleDbCommand cm = cn.CreateCommand();
                    cm.Transaction = trans;

                    int itemID = ItemValue.ItemCode;

                    String delete = "Delete from TBITEMS where (ITM_ID = " + itemID.ToString() + ");";
                    cm.CommandText = delete;
                    cm.ExecuteNonQuery();

                    delete = "Delete from TBDESCRIPTIONS where (OMS_ItemID = " + itemID.ToString() + ");";
                    cm.CommandText = delete;
                    cm.ExecuteNonQuery();

                    delete = "Delete from TBENGINEINFO where (ENF_ItemID = " + itemID.ToString() + ");";
                    cm.CommandText = delete;
                    cm.ExecuteNonQuery();

                    delete = "Delete from TBSTDVATINFO where (STD_ItemID = " + itemID.ToString() + ");";
                    cm.CommandText = delete;
                    cm.ExecuteNonQuery();

                    delete = "Delete from TBVATINFO where (INF_ItemID = " + itemID.ToString() + ");";
                    cm.CommandText = delete;
                    cm.ExecuteNonQuery();

                    delete = "Delete from TBPERSONALINFO where (PIN_ItemID = " + itemID.ToString() + ");";
                    cm.CommandText = delete;
                    cm.ExecuteNonQuery();

                    trans.Commit();
                    result = true;
                }
                catch
                {
                    trans.Rollback();
                }
            }
            finally
            {
                cn.Close();
            }
            return result;
        }

        /// <summary>
        /// Moves every item of the old project in one statement, without a transaction and without
        /// checking that the new project exists.
        /// </summary>
        public void MoveItemsToNewProject(int oldProjectID, int newProjectID)
        {
            OleDbConnection cn = new OleDbConnection(GetConnectionString(true));
            cn.Open();

            try
            {
                OleDbCommand cm = cn.CreateCommand();

                String sel = "UPDATE TBITEMS SET TBITEMS.ITM_ProjectID = " + newProjectID.ToString() + " WHERE (((TBITEMS.ITM_ProjectID)="+oldProjectID.ToString() +"));";
                cm.CommandText = sel;
                cm.ExecuteNonQuery();
            }
            finally
            {
                cn.Close();
            }
        }

        public String GetProjectNameForID(int projectID)
        {
            OleDbConnection cn = new OleDbConnection(GetConnectionString(true));
            OleDbCommand cm = cn.CreateCommand();

            cn.Open();
            try
            {
                String sel = "SELECT TBPROJECT.PRJ_Name FROM TBPROJECT WHERE (((TBPROJECT.PRJ_ID)=" + projectID.ToString() +"));";
                cm.CommandText = sel;
                // ExecuteScalar returns null when no project row matches, so the method returns
                // null. A DBNull name would make the cast throw.
                return (String)cm.ExecuteScalar();
            }
            finally
            {
                cn.Close();
            }
        }

        /// <summary>
        /// The inner join means that an item whose project row is missing also gives -1. Column 0
        /// is PRJ_ID.
        /// </summary>
        public int GetProjectIdForItemId(int itemId)
        {
            OleDbConnection cn = new OleDbConnection(GetConnectionString(true));
            OleDbCommand cm = cn.CreateCommand();

            cn.Open();
            try
            {
                String sel = "SELECT TBPROJECT.PRJ_ID, TBITEMS.ITM_ID FROM TBITEMS INNER JOIN " +
                             "TBPROJECT ON TBITEMS.ITM_ProjectID = TBPROJECT.PRJ_ID " +
                             "WHERE     (TBITEMS.ITM_ID = " + itemId + ")";

                cm.CommandText = sel;

                OleDbDataReader dr = cm.ExecuteReader();
                if (!dr.HasRows)
                {
                    return -1;
                }
                else 
                {
                    dr.Read();
                    return dr.GetInt32(0);
                }               
            }
            finally
            {
                cn.Close();
            }
        }

        /// <summary>
        /// Removes a project, its items and all their child rows in one transaction, and returns
        /// true only after the commit.
        /// </summary>
        public bool DeleteAllItems(int projectID)
        {
            bool result = false;

            OleDbConnection cn = new OleDbConnection(GetConnectionString(true));
            cn.Open();
            try
            {
                OleDbTransaction trans = cn.BeginTransaction();

                try
                {
                    OleDbCommand cm = cn.CreateCommand();
                    cm.Transaction = trans;

                    // Child tables are cleared first because each subquery finds item ids through
                    // TBITEMS. If TBITEMS were deleted earlier, the subqueries would match nothing
                    // and the child rows would remain.
                    String delete = "Delete from TBDESCRIPTIONS where OMS_ItemID in (SELECT TBITEMS.ITM_ID FROM TBITEMS WHERE TBITEMS.ITM_ProjectID = " +  projectID.ToString() +")";
                    cm.CommandText = delete;
                    cm.ExecuteNonQuery();

                    delete = "Delete from TBENGINEINFO where ENF_ItemID in (SELECT TBITEMS.ITM_ID FROM TBITEMS WHERE TBITEMS.ITM_ProjectID = " + projectID.ToString() + ")";
                    cm.CommandText = delete;
                    cm.ExecuteNonQuery();

                    delete = "Delete from TBSTDVATINFO where STD_ItemID  in (SELECT TBITEMS.ITM_ID FROM TBITEMS WHERE TBITEMS.ITM_ProjectID = " + projectID.ToString() + ")";
                    cm.CommandText = delete;
                    cm.ExecuteNonQuery();

                    delete = "Delete from TBVATINFO where INF_ItemID in (SELECT TBITEMS.ITM_ID FROM TBITEMS WHERE TBITEMS.ITM_ProjectID = " + projectID.ToString() + ")";
                    cm.CommandText = delete;
                    cm.ExecuteNonQuery();

                    delete = "Delete from TBPERSONALINFO where PIN_ItemID in (SELECT TBITEMS.ITM_ID FROM TBITEMS WHERE TBITEMS.ITM_ProjectID = " + projectID.ToString() + ")";
                    cm.CommandText = delete;
                    cm.ExecuteNonQuery();

                    // TBTAXES is also cleared here, although the single-item delete does not touch
                    // it.
                    delete = "Delete from TBTAXES where TAX_ItemID in (SELECT TBITEMS.ITM_ID FROM TBITEMS WHERE TBITEMS.ITM_ProjectID = " + projectID.ToString() + ")";
                    cm.CommandText = delete;
                    cm.ExecuteNonQuery();

                    delete = "Delete from TBITEMS where (ITM_ProjectID = " + projectID.ToString() + ")";
                    cm.CommandText = delete;
                    cm.ExecuteNonQuery();

                    // The project row goes last, after every row that refers to it.
                    delete = "Delete from TBPROJECT where PRJ_ID = " + projectID.ToString();
                    cm.CommandText = delete;
                    cm.ExecuteNonQuery();

                    trans.Commit();
                    result = true;
                }
                catch
                {
                    trans.Rollback();
                }
            }
            finally
            {
                cn.Close();
            }
            return result;
        }

        /// <summary>
        /// Adds one entry per project, keyed by id with the name as value, and skips ids that are
        /// not positive. SortedList.Add throws ArgumentException for a key already present,
        /// including keys in the list before the call. A null list means no query runs.
        /// </summary>
        public void FillInProjectNames(SortedList ProjectNames)
        {
            if (ProjectNames != null)
            {
                OleDbConnection cn = new OleDbConnection(GetConnectionString(true));
                OleDbCommand cm = cn.CreateCommand();

                cn.Open();
                try
                {
                    String command = "SELECT PRJ_Name, PRJ_ID From TBPROJECT;";
                    cm.CommandText = command;
                    
                    using (OleDbDataReader dr = cm.ExecuteReader())
                    {
                        if (dr.HasRows)
                        {
                            while (dr.Read())
                            {
                                String projectName = Data.DataReaderUtils.GetStringFromDataReader(dr, "PRJ_Name");
                                int projectId = Data.DataReaderUtils.GetIntegerFromDataReader(dr, "PRJ_ID");
                                if(projectId > 0)
                                {
                                    ProjectNames.Add(projectId,projectName);
                                }
                            }
                        }
                    }
                }
                finally
                {
                    cn.Close();
                }
            }
        }

        /// <summary>
        /// Copies the pairs into a DataView with two string columns. The SortedList is keyed by int
        /// ids, so the rows come out in numeric order: ids 10, 2 and 3 give 2, 3, 10.
        /// </summary>
        public ICollection FillInProjectNames()
        {
            DataTable dt = new DataTable();
            dt.Columns.Add(new DataColumn("ProjectName", typeof(System.String)));
            dt.Columns.Add(new DataColumn("ProjectIndex", typeof(System.String)));

            SortedList sortedList = new SortedList();

            this.FillInProjectNames(sortedList);

            for (int i = 0; i < sortedList.Count; i++)
            {
                String name = sortedList.GetByIndex(i).ToString();
                String key = sortedList.GetKey(i).ToString();

                DataRow dr = dt.NewRow();
                dr[0] = name;
                dr[1] = key;
                dt.Rows.Add(dr);
            }

            DataView myDataView = new DataView(dt);
            return myDataView; 
        }

        /// <summary>
        /// The new project id is the maximum PRJ_ID plus one, so an empty table gives 1. The insert
        /// runs without a transaction, and the new id is returned.
        /// </summary>
        public int AddNewProject(String prjName)
        {
            int newProjectID = -1;

            OleDbConnection cn = new OleDbConnection(GetConnectionString(true));
            OleDbCommand cm = cn.CreateCommand();

            cn.Open();
            try
            {
                newProjectID = GetMaxIDForDatabaseTable(cn, null, "TBProject", "PRJ_ID", "") + 1;

                String update = "Insert Into TBPROJECT (PRJ_ID, PRJ_Name) ";
                update = update + "Values (" + newProjectID.ToString() + ", '" + Common.ConvertEx.ConvertToSQLHarmlessString(prjName) + "');";
                cm.CommandText = update;
                cm.ExecuteNonQuery();
            }
            finally
            {
                cn.Close();
            }

            return newProjectID;
        }

        /// <summary>
        /// Forwards a search for descriptions that contain the term, with the code placed after the
        /// name.
        /// </summary>
        public ICollection FillItems(int projectID, int languageID, int maxItems, String searchTerm, bool includeTutorial)
        {
            return this.FillItems(projectID, languageID, maxItems, searchTerm, false, includeTutorial, false);
        }

        /// <summary>
        /// Forwards a search for descriptions that contain the term, keeping the caller's label
        /// order.
        /// </summary>
        public ICollection FillItems(int projectID, int languageID, int maxItems, String searchTerm, bool includeTutorial, bool typeItemsCodeInFront)
        {
            return this.FillItems(projectID, languageID, maxItems, searchTerm, false, includeTutorial, typeItemsCodeInFront);
        }

        /// <summary>
        /// Searches the given project, plus project 1 when includeTutorial is true, with either a
        /// starts-with or a contains filter on the description. Returns the DataView from
        /// SearchItem.
        /// </summary>
        public ICollection FillItems(int projectID, int languageID, int maxItems, String searchTerm, bool ItemsStartsWithSearchTerm, bool includeTutorial, bool typeItemsCodeInFront)
        {
            string filter = string.Empty;
            List<int> projectIds = new List<int>() { projectID };
            if (includeTutorial)
            {
                projectIds.Add(1);
            }

            if (ItemsStartsWithSearchTerm)
            {
                filter = Filter.ItemDescriptionLikeFilter.StartsWith(searchTerm);
            }
            else
            {
                filter = Filter.ItemDescriptionLikeFilter.Contains(searchTerm);
            }

            return this.SearchItem(filter, projectIds.ToArray(), languageID, maxItems, typeItemsCodeInFront);
        }

        /// <summary>
        /// searchTerm is an SQL condition fragment, such as the ones the Filter builders return,
        /// not plain text. An empty string adds no condition. Returns a DataView over two string
        /// columns, ItemName and ItemIndex.
        /// </summary>
        public ICollection SearchItem(String searchTerm, int[] projectIds, int languageId, int maxItems, bool typeItemsCodeInFront)
        {
            DataTable dt = new DataTable();

            dt.Columns.Add(new DataColumn("ItemName", typeof(System.String)));
            dt.Columns.Add(new DataColumn("ItemIndex", typeof(System.String)));

            OleDbConnection cn = new OleDbConnection(GetConnectionString(true));
            OleDbCommand cm = cn.CreateCommand();

            cn.Open();
            try
            {
                String command;
                // The counter starts at 1 and grows with every row read, including rows later
                // skipped for a non-positive id. With maxItems 3, the third counted row raises it
                // to 4 and stops the loop. A maxItems of 0 or less means no limit.
                int NumberOfItems = 1;
                // Pass 0 takes items with a positive ITM_GalmeliaID and pass 1 takes the rest, so
                // items with a positive code always come first.
                for (int j = 0; j < 2; j++) //two lists: one for the VAT Standard Items, and one for the non-Galmelia standard items.
                {
                    command = "SELECT TBITEMS.ITM_ID, TBITEMS.ITM_GalmeliaID, TBDESCRIPTIONS.OMS_TextUni ";
                    command = command + "FROM TBITEMS INNER JOIN TBDESCRIPTIONS ON TBITEMS.ITM_ID = TBDESCRIPTIONS.OMS_ItemID ";
                    command = command + "WHERE (((TBDESCRIPTIONS.OMS_LanguageID)=" + languageId.ToString() + ")) ";
                    if (j == 0) //first list : the VAT names
                    {
                        command += " AND (TBITEMS.ITM_GalmeliaID > 0) ";
                    }
                    else //the non VAT names
                    {
                        command += " AND (TBITEMS.ITM_GalmeliaID <= 0) ";
                    }
                    // An empty projectIds array adds no project restriction.
                    if (projectIds.Length > 0)
                    {
                        command += " AND (TBITEMS.ITM_ProjectID in (";
                        for (int i = 0; i < projectIds.Length; i++)
                        {
                            if (i > 0)
                            {
                                command += ",";
                            }
                            command += projectIds[i].ToString();
                        }
                        command += "))";
                    }
                    if (searchTerm != String.Empty)
                    {
                        // The parentheses keep a fragment made of OR terms grouped under the AND.
                        command = command + " AND (" + searchTerm + ")";
                    }
                    // The order applies within each pass.
                    command += " ORDER BY TBITEMS.ITM_GalmeliaID, TBDESCRIPTIONS.OMS_ShortText";

                    cm.CommandText = command;

                    using (OleDbDataReader dr = cm.ExecuteReader())
                    {
                        // The check runs after this pass's query has executed. If the first pass
                        // reached the limit, this break leaves the for loop, and no rows from the
                        // second pass are added.
                        if (maxItems > 0 && NumberOfItems > maxItems)
                            break;
                        if (dr.HasRows)
                        {
                            while (dr.Read())
                            {
                                NumberOfItems = NumberOfItems + 1;
                                int Galmelia_ID = Data.DataReaderUtils.GetIntegerFromDataReader(dr, "ITM_GalmeliaID");
                                String itemName = Data.DataReaderUtils.GetStringFromDataReader(dr, "OMS_TextUni");
                                // Only items with a positive code get a label. Code 17 with name
                                // Bread gives "17 - Bread" when typeItemsCodeInFront is true and
                                // "Bread - 17" otherwise; other items keep the plain name.
                                if (Galmelia_ID > 0)
                                {
                                    if (typeItemsCodeInFront)
                                    {
                                        itemName = String.Format("{0} - {1}", Galmelia_ID, itemName);
                                    }
                                    else
                                    {
                                        itemName = String.Format("{0} - {1}", itemName, Galmelia_ID);
                                    }
                                }
                                int id = Data.DataReaderUtils.GetIntegerFromDataReader(dr, "ITM_ID");
                                // Rows with a non-positive ITM_ID are left out of the table but
                                // still counted toward maxItems.
                                if (id > 0)
                                {
                                    //only list items that are related to an id, default
                                    DataRow myDataRow = dt.NewRow();
                                    myDataRow[0] = itemName;
                                    myDataRow[1] = id.ToString();
                                    dt.Rows.Add(myDataRow);
                                    // This break leaves only the while loop; the check at the
                                    // start of the next pass then ends the outer loop.
                                    if (maxItems > 0 && NumberOfItems > maxItems)
                                        break;
                                }
                            }
                        }
                    }

                }

                // The view is neither sorted nor filtered, and several callers use only its Table.
                DataView myDataView = new DataView(dt);

                return myDataView;
            }
            finally
            {
                cn.Close();
            }
        }

        /// <summary>
        /// This method performs a search for all items in the projets of 
        /// the user which description start with the search term 
        /// </summary>
        /// <param name="searchTerm"></param>
        /// <param name="projectIds"></param>
        /// <param name="languageId"></param>
        /// <param name="maxCount"></param>
        /// <returns></returns>
        public DataTable SuggestItemsStartingWithSearchTerm(String searchTerm, int[] projectIds, int languageId, int maxCount)
        {
            // Uses the starts-with description filter with the code placed after the name, and
            // returns the underlying table.
            String filter = Filter.ItemDescriptionLikeFilter.StartsWith(searchTerm);

            return ((DataView)this.SearchItem(filter, projectIds, languageId, maxCount,false)).Table;
        }

        /// <summary>
        /// This method performs a search for all items in the projets of 
        /// the user which description contains the search term but does
        /// not start with it
        /// </summary>
        /// <param name="searchTerm"></param>
        /// <param name="projectIds"></param>
        /// <param name="languageId"></param>
        /// <param name="maxCount"></param>
        /// <returns></returns>
        public DataTable SuggestItemsContainingButNotStartingWithSearchTerm(String searchTerm, int[] projectIds, int languageId, int maxCount)
        {
            // Uses the filter for descriptions that contain the term without starting with it, so
            // its results don't overlap with SuggestItemsStartingWithSearchTerm.
            String filter = Filter.ItemDescriptionLikeFilter.ContainsButDoesNotStartsWith(searchTerm);

            return ((DataView)this.SearchItem(filter, projectIds, languageId, maxCount,false)).Table;
        }

        /// <summary>
        /// Matches the code as a prefix of the Intrastat, TARIC or CPC code of items in the given
        /// projects.
        /// </summary>
        public DataTable SuggestItemsWithTaricOrCpcCode(string code, int[] projectIds, int languageId, int maxCount)
        {
            // The three prefix filters are joined with OR; SearchItem wraps the whole fragment in
            // parentheses so that the language, project and code filters still apply to every
            // alternative.
            string filter = Filter.IntrastatCodeLikeFilter.StartsWith(code)+" OR "+Filter.TaricCodeLikeFilter.StartsWith(code)+" OR " + Filter.CPCCodeLikeFilter.StartsWith(code);

            return ((DataView)this.SearchItem(filter, projectIds, languageId, maxCount,false)).Table;
        }

        
        #endregion
    }
}
