/*
 * Wraps an IvatServer COM item, held in ComItem, in a managed class that exposes its data as
 * properties and as per-country, per-language and per-US-state get and set methods. Almost every
 * member declares a local error code, calls the matching Get or Set on ComItem and hands back the
 * out value, so the managed side caches nothing. Bools go to COM as 1 or 0 and come back true only
 * for 1, and Country, Language and ExciseProduct values are cast to int. Notes and the
 * ExtraInformation1 table are the exceptions: they live only in this object. IsEqual and Assign
 * walk the country, language and US state enums plus the scalar properties to compare or copy two
 * items field by field.
 */
using System;
using Galmelia.Core;
using Galmelia.Core.Enums;
using Galmelia.Core.Exceptions;
using Galmelia.Globalization;
using Galmelia.Globalization.Enums;

namespace Galmelia.Engine.Items
{
    /// <summary>
    /// Each instance starts with its own COM item from the constructor. GetComItem and SetComItem
    /// let callers share or replace that object, and from then on every COM-backed member works on
    /// whatever object the field currently holds.
    /// </summary>
    public class Item
    {
        /// <summary>
        /// The COM object behind nearly every member. Each property reads through this reference at
        /// call time, so swapping it with SetComItem changes what all COM-backed getters return.
        /// </summary>
        private IvatServer.ComItem ComItem;
        /// <summary>
        /// Public flag. The constructor sets it to false after its own setup calls, and Assign
        /// copies it from the source, but no other member here sets or reads it. IsEqual does not
        /// compare it.
        /// </summary>
        public bool ItemChanged;
        /// <summary>
        /// Backing store for Notes. It is held only in this object: it is not passed to ComItem,
        /// ClearAllData does not clear it, and SetComItem keeps it.
        /// </summary>
        private string m_Notes;

        #region Constructor
        /// <summary>
        /// Creates a fresh COM item and then writes two defaults into it through the normal
        /// setters: VATATID becomes -1, and the IsGood flag for laBE becomes 0. ItemChanged is
        /// reset last, after those setter calls.
        /// </summary>
        public Item()
        {
            ComItem = new IvatServer.ComItemClass();
            VATATID = -1;
            SetIsGood(new Country(CountryValue.laBE), false);
            ItemChanged = false;
        }

        #endregion

        #region ComItem
        /// <summary>
        /// Returns the live COM reference, not a copy, so changes made through it show up in this
        /// Item's COM-backed properties and the other way round.
        /// </summary>
        public IvatServer.ComItem GetComItem()
        {
            return ComItem;
        }

        /// <summary>
        /// Replaces the COM object without copying any data from the old one; Notes, ItemChanged
        /// and the ExtraInformation1 table are untouched. If null is passed, every COM-backed
        /// member throws NullReferenceException on its next call.
        /// </summary>
        public void SetComItem(IvatServer.ComItem ComItemValue)
        {
            ComItem = ComItemValue;
        }

        #endregion

        /// <summary>
        /// Stores the per-country IsGood flag as an int, 1 for true and 0 for false, which
        /// GetIsGood reads back by testing for exactly 1. The error code from COM is not examined.
        /// </summary>
        public void SetIsGood(Country Country, bool isGood)
        {
            int ErrorCode;
            // The country reaches COM as the integer value of its CountryValue enum, and every
            // per-country member uses the same cast.
            int Country_Value = (int) Country.Value;

            if (isGood)
            {
                ComItem.SetIsGood(Country_Value, 1, out ErrorCode);
            }
            else
            {
                ComItem.SetIsGood(Country_Value, 0, out ErrorCode);
            }
        }


        /// <summary>
        /// Passes straight through to COM. The getter returns whatever integer the COM call writes
        /// into its out parameter, without looking at the error code.
        /// </summary>
        public int ItemCode
        {
            get
            {
                int ErrorCode;
                int GalmeliaNumber;

                ComItem.GetItemCode(out GalmeliaNumber, out ErrorCode);
                return GalmeliaNumber;
            }
            set
            {
                int ErrorCode;

                ComItem.SetItemCode(value, out ErrorCode);
            }
        }

        /// <summary>
        /// The VAT code string is passed to COM unchanged; this class does no validation or mapping
        /// on the way in.
        /// </summary>
        public void SetVATCode(Country Country, string VatCode)
        {
            int ErrorCode;
            int Country_Value = (int) Country.Value;

            ComItem.SetVATCode(Country_Value, VatCode, out ErrorCode);
        }


        /// <summary>
        /// Per-country deductible VAT as a double, written directly; GetDeductibleVAT reads back
        /// the same slot for the same country.
        /// </summary>
        public void SetDeductibleVAT(Country Country, double Value)
        {
            int ErrorCode;
            int Country_Value = (int) Country.Value;

            ComItem.SetDeductibleVAT(Country_Value, Value, out ErrorCode);
        }


        /// <summary>
        /// Same 1/0 mapping as SetIsGood. GetVATWarehouse treats only 1 as true.
        /// </summary>
        public void SetVATWarehouse(Country Country, bool Value)
        {
            int ErrorCode;
            int Country_Value = (int) Country.Value;

            if (Value)
            {
                ComItem.SetVATWarehouse(Country_Value, 1, out ErrorCode);
            }
            else
            {
                ComItem.SetVATWarehouse(Country_Value, 0, out ErrorCode);
            }
        }


        /// <summary>
        /// Per-country import duty, stored as given; Assign copies it country by country through
        /// GetImportDuty.
        /// </summary>
        public void SetImportDuty(Country Country, double Value)
        {
            int ErrorCode;
            int Country_Value = (int) Country.Value;

            ComItem.SetImportDuty(Country_Value, Value, out ErrorCode);
        }


        /// <summary>
        /// Per-country excise duty amount. The excise product for a country is a separate value,
        /// set through SetExciseDutyProduct.
        /// </summary>
        public void SetExciseDuty(Country Country, double Value)
        {
            int ErrorCode;
            int Country_Value = (int) Country.Value;

            ComItem.SetExciseDuty(Country_Value, Value, out ErrorCode);
        }

        /// <summary>
        /// Item-wide discount with no country argument, read and written through COM. IsEqual
        /// compares it with exact double inequality.
        /// </summary>
        public double Discount
        {
            get
            {
                int ErrorCode;
                double Discount;

                ComItem.GetDiscount(out Discount, out ErrorCode);
                return Discount;
            }
            set
            {
                int ErrorCode;

                ComItem.SetDiscount(value, out ErrorCode);
            }
        }

        /// <summary>
        /// Intrastat code held by COM as a string; the getter returns what COM writes out.
        /// </summary>
        public string IntrastatCode
        {
            get
            {
                int ErrorCode;
                string IntrastatCode;

                ComItem.GetIntrastatCode(out IntrastatCode, out ErrorCode);
                return IntrastatCode;
            }
            set
            {
                int ErrorCode;

                ComItem.SetIntrastatCode(value, out ErrorCode);
            }
        }

        /// <summary>
        /// Virtual, so a subclass can change how names are stored. Assign calls it once for each
        /// LanguageValue and so goes through any override.
        /// </summary>
        public virtual void SetItemName(string Name, Language Language)
        {
            int ErrorCode;
            int Language_Value = (int) Language.Value;

            ComItem.SetItemName(Name, Language_Value, out ErrorCode);
        }

        /// <summary>
        /// Plain managed property over m_Notes. IsEqual compares it and Assign copies it alongside
        /// the COM-backed fields.
        /// </summary>
        public string Notes
        {
            get { return m_Notes; }
            set { m_Notes = value; }
        }

        /// <summary>
        /// Whole-number item count. NumberOfItemsEx is a separate float value with its own COM
        /// accessors.
        /// </summary>
        public int NumberOfItems
        {
            get
            {
                int ErrorCode;
                int Integer;

                ComItem.GetNumberOfItems(out Integer, out ErrorCode);
                return Integer;
            }
            set
            {
                int ErrorCode;

                ComItem.SetNumberOfItems(value, out ErrorCode);
            }
        }

        /// <summary>
        /// Float counterpart of NumberOfItems, read and written through its own COM calls. IsEqual
        /// does not compare it and Assign does not copy it.
        /// </summary>
        public float NumberOfItemsEx
        {
            get
            {
                int ErrorCode;
                float NumberfNumberOfItemsExOfItems;

                ComItem.GetNumberOfItemsEx(out NumberfNumberOfItemsExOfItems, out ErrorCode);
                return NumberfNumberOfItemsExOfItems;
            }
            set
            {
                int ErrorCode;

                ComItem.SetNumberOfItemsEx(value, out ErrorCode);
            }
        }


        /// <summary>
        /// Unit price held by COM. It is one of the fields that SetAllFieldsEnabled(true) disables
        /// again.
        /// </summary>
        public double Price
        {
            get
            {
                int ErrorCode;
                double Value;

                ComItem.GetPrice(out Value, out ErrorCode);
                return Value;
            }
            set
            {
                int ErrorCode;

                ComItem.SetPrice(value, out ErrorCode);
            }
        }


        /// <summary>
        /// Value_Renamed starts at 0, and only a COM result of exactly 1 counts as true. For
        /// example, 0, 2 or -1 all return false.
        /// </summary>
        public bool GetIsGood(Country Country)
        {
            int ErrorCode;
            int Country_Value = (int) Country.Value;
            int Value_Renamed = 0;

            ComItem.GetIsGood(Country_Value, out Value_Renamed, out ErrorCode);

            return Value_Renamed == 1;
        }

        /// <summary>
        /// Unlike the other getters, this one checks the error code. When COM reports 1, the result
        /// is replaced with "U" whatever VatCode held, as the inline comment states; any other
        /// error code passes VatCode through as returned. Because Assign copies through this
        /// getter, a source country with error 1 gets "U" written into the target with SetVATCode.
        /// </summary>
        public string GetVATCode(Country Country)
        {
            int ErrorCode;
            string VatCode;
            int Country_Value = (int) Country.Value;

            ComItem.GetVATCode(Country_Value, out VatCode, out ErrorCode);
            if (ErrorCode == 1)
            {
                VatCode = "U"; // no VAT code
            }
            return VatCode;
        }

        /// <summary>
        /// Returns the COM out value without checking the error code, so the caller cannot tell an
        /// unset country from a stored value.
        /// </summary>
        public double GetDeductibleVAT(Country Country)
        {
            int ErrorCode;
            double Value;
            int Country_Value = (int) Country.Value;

            ComItem.GetDeductibleVAT(Country_Value, out Value, out ErrorCode);
            return Value;
        }

        public double GetExciseDuty(Country Country)
        {
            int ErrorCode;
            double Value;
            int Country_Value = (int) Country.Value;

            ComItem.GetExciseDuty(Country_Value, out Value, out ErrorCode);
            return Value;
        }

        public double GetImportDuty(Country Country)
        {
            int ErrorCode;
            double Value;
            int Country_Value = (int) Country.Value;

            ComItem.GetImportDuty(Country_Value, out Value, out ErrorCode);
            return Value;
        }

        public string GetItemName(Language Language)
        {
            int ErrorCode;
            string Name;
            int Language_Value = (int) Language.Value;

            ComItem.GetItemName(Language_Value, out Name, out ErrorCode);
            return Name;
        }

        /// <summary>
        /// A COM value of 1 gives true, and any other integer gives false.
        /// </summary>
        public bool GetVATWarehouse(Country Country)
        {
            int ErrorCode;
            int Value_Renamed;
            int Country_Value = (int) Country.Value;

            ComItem.GetVATWarehouse(Country_Value, out Value_Renamed, out ErrorCode);
            return Value_Renamed == 1;
        }

        /// <summary>
        /// Write-only here: there is no matching getter, so IsEqual and Assign leave this value
        /// alone.
        /// </summary>
        public void SetEngineItem(int EngineItem)
        {
            int ErrorCode;

            ComItem.SetEngineItem(EngineItem, out ErrorCode);
        }

        /// <summary>
        /// Item index held by COM. IsEqual compares it and Assign copies it like the other
        /// integers.
        /// </summary>
        public int ItemIndex
        {
            get
            {
                int ErrorCode;
                int Value_Renamed;

                ComItem.GetItemIndex(out Value_Renamed, out ErrorCode);
                return Value_Renamed;
            }
            set
            {
                int ErrorCode;

                ComItem.SetItemIndex(value, out ErrorCode);
            }
        }

        /// <summary>
        /// Free-form string parameters 1 to 3 are stored in COM. IsEqual checks them both inside
        /// its country loop and again after it.
        /// </summary>
        public string EngineParameter1
        {
            get
            {
                int ErrorCode;
                string Value;

                ComItem.GetEngineParameter1(out Value, out ErrorCode);
                return Value;
            }
            set
            {
                int ErrorCode;

                ComItem.SetEngineParameter1(value, out ErrorCode);
            }
        }

        public string EngineParameter2
        {
            get
            {
                int ErrorCode;
                string Value_Renamed;

                ComItem.GetEngineParameter2(out Value_Renamed, out ErrorCode);
                return Value_Renamed;
            }
            set
            {
                int ErrorCode;

                ComItem.SetEngineParameter2(value, out ErrorCode);
            }
        }

        public string TaricCode
        {
            get
            {
                int ErrorCode;
                string TaricCode;

                ComItem.GetTaricCode(out TaricCode, out ErrorCode);
                return TaricCode;
            }
            set
            {
                int ErrorCode;

                ComItem.SetTaricCode(value, out ErrorCode);
            }
        }

        /// <summary>
        /// The constructor writes -1 here through this setter, so a new item starts with that value
        /// in COM.
        /// </summary>
        public int VATATID
        {
            get
            {
                int ErrorCode;
                int VATATID;

                ComItem.GetVATATID(out VATATID, out ErrorCode);
                return VATATID;
            }
            set
            {
                int ErrorCode;

                ComItem.SetVATATID(value, out ErrorCode);
            }
        }

        /// <summary>
        /// CPC code string passed through COM unchanged in both directions.
        /// </summary>
        public string CPCCode
        {
            get
            {
                int ErrorCode;
                string CPCCode;

                ComItem.GetCPCCode(out CPCCode, out ErrorCode);

                return CPCCode;
            }
            set
            {
                int ErrorCode;

                ComItem.SetCPCCode(value, out ErrorCode);
            }
        }

        public string LocalCode
        {
            get
            {
                int ErrorCode;
                string LocalCode;

                ComItem.GetLocalCode(out LocalCode, out ErrorCode);

                return LocalCode;
            }
            set
            {
                int ErrorCode;

                ComItem.SetLocalCode(value, out ErrorCode);
            }
        }

        /// <summary>
        /// The StandardValue properties are item-wide and take no country. They sit beside the
        /// per-country setters, and IsEqual and Assign handle them separately.
        /// </summary>
        public double StandardValueDeductibleVAT
        {
            get
            {
                int ErrorCode;
                double StandardValue;

                ComItem.GetStandardValueDeductibleVAT(out StandardValue, out ErrorCode);
                return StandardValue;
            }
            set
            {
                int ErrorCode;

                ComItem.SetStandardValueDeductibleVAT(value, out ErrorCode);
            }
        }

        public double StandardValueExciseDuty
        {
            get
            {
                int ErrorCode;
                double StandardValue;

                ComItem.GetStandardValueExciseDuty(out StandardValue, out ErrorCode);
                return StandardValue;
            }
            set
            {
                int ErrorCode;

                ComItem.SetStandardValueExciseDuty(value, out ErrorCode);
            }
        }

        public double StandardValueImportDuty
        {
            get
            {
                int ErrorCode;
                double StandardValue;

                ComItem.GetStandardValueImportDuty(out StandardValue, out ErrorCode);
                return StandardValue;
            }
            set
            {
                int ErrorCode;

                ComItem.SetStandardValueImportDuty(value, out ErrorCode);
            }
        }

        /// <summary>
        /// Bool mapped to 1 or 0 on write; on read, only 1 gives true.
        /// </summary>
        public bool StandardValueIsGood
        {
            get
            {
                int ErrorCode;
                int StandardValue;

                ComItem.GetStandardValueIsGood(out StandardValue, out ErrorCode);
                return StandardValue == 1;
            }
            set
            {
                int ErrorCode;

                if (value)
                {
                    ComItem.SetStandardValueIsGood(1, out ErrorCode);
                }
                else
                {
                    ComItem.SetStandardValueIsGood(0, out ErrorCode);
                }
            }
        }

        /// <summary>
        /// Item-wide VAT code. Unlike GetVATCode, this getter does not substitute "U" when COM
        /// reports an error.
        /// </summary>
        public string StandardValueVATCode
        {
            get
            {
                int ErrorCode;
                string StandardValue;

                ComItem.GetStandardValueVATCode(out StandardValue, out ErrorCode);
                return StandardValue;
            }
            set
            {
                int ErrorCode;

                ComItem.SetStandardValueVATCode(value, out ErrorCode);
            }
        }

        public bool StandardValueVATWarehouse
        {
            get
            {
                int ErrorCode;
                int StandardValue;

                ComItem.GetStandardValueVATWarehouse(out StandardValue, out ErrorCode);
                return StandardValue == 1;
            }
            set
            {
                int ErrorCode;

                if (value)
                {
                    ComItem.SetStandardValueVATWarehouse(1, out ErrorCode);
                }
                else
                {
                    ComItem.SetStandardValueVATWarehouse(0, out ErrorCode);
                }
            }
        }

        #region Old style functions

        /// <summary>
        /// Calls ComputeStandardValueIsGood rather than GetStandardValueIsGood and returns true
        /// only when COM writes 1.
        /// </summary>
        public bool ComputeStandardValueIsGood()
        {
            int ErrorCode;
            int IsGood;

            ComItem.ComputeStandardValueIsGood(out IsGood, out ErrorCode);
            return IsGood == 1;
        }

        /// <summary>
        /// Returns the VAT code string that COM's compute call writes out, without checking the
        /// error code.
        /// </summary>
        public string ComputeStandardValueVATCode()
        {
            int ErrorCode;
            string VATCode;

            ComItem.ComputeStandardValueVATCode(out VATCode, out ErrorCode);
            return VATCode;
        }

        /// <summary>
        /// The compute counterpart of the StandardValueVATWarehouse getter; 1 gives true.
        /// </summary>
        public bool ComputeStandardValueVATWarehouse()
        {
            int ErrorCode;
            int VATWarehouse;

            ComItem.ComputeStandardValueVATWarehouse(out VATWarehouse, out ErrorCode);
            return VATWarehouse == 1;
        }

        /// <summary>
        /// COM returns day, month and year separately, and they are combined with new
        /// DateTime(year, month, day). A zero or out-of-range part, for example month 13 or day 31
        /// in a 30-day month, makes the DateTime constructor throw ArgumentOutOfRangeException. The
        /// time part is always midnight.
        /// </summary>
        public DateTime GetStartDate()
        {
            int ErrorCode;
            int day;
            int month;
            int year;

            ComItem.GetStartDate(out day, out month, out year, out ErrorCode);
            DateTime Result = new DateTime(year, month, day);
            return Result;
        }

        /// <summary>
        /// Only the calendar date is sent, in day, month, year order to match GetStartDate. The
        /// time of day is dropped, so 14:30 on any day reads back as 00:00 on that day.
        /// </summary>
        public void SetStartDate(DateTime aDateTime)
        {
            int ErrorCode;
            ComItem.SetStartDate(aDateTime.Day, aDateTime.Month, aDateTime.Year, out ErrorCode);
        }

        /// <summary>
        /// Costs value held by COM. SetAllFieldsEnabled(true) disables the ItemCostsToConsider
        /// field again.
        /// </summary>
        public double Costs
        {
            get
            {
                int ErrorCode;
                double Value_Renamed;

                ComItem.GetCosts(out Value_Renamed, out ErrorCode);
                return Value_Renamed;
            }
            set
            {
                int ErrorCode;

                ComItem.SetCosts(value, out ErrorCode);
            }
        }

        public string EngineParameter3
        {
            get
            {
                int ErrorCode;
                string Value_Renamed;

                ComItem.GetEngineParameter3(out Value_Renamed, out ErrorCode);
                return Value_Renamed;
            }
            set
            {
                int ErrorCode;

                ComItem.SetEngineParameter3(value, out ErrorCode);
            }
        }

        #endregion

        /// <summary>
        /// The flags are passed as raw ints, unlike SetIsGood, which maps a bool to 1 or 0. Callers
        /// must supply the integers COM expects.
        /// </summary>
        public void SetTax(int TaxType, double TaxValue, int TaxIsPercentage, int TaxIsPerUnit)
        {
            int ErrorCode;
            ComItem.SetTax(TaxType, TaxValue, TaxIsPercentage, TaxIsPerUnit, out ErrorCode);
        }

        /// <summary>
        /// Read-only count from COM. IsEqual compares only this count, not the individual entries.
        /// </summary>
        public int NumberOfTaxes
        {
            get
            {
                int ErrorCode;
                int aNumberOfTaxes;
                ComItem.GetNumberOfTaxes(out aNumberOfTaxes, out ErrorCode);
                return aNumberOfTaxes;
            }
        }

        /// <summary>
        /// Reads one tax entry chosen by TaxNumber. The four out parameters are filled directly by
        /// the COM call, and the error code is not returned to the caller.
        /// </summary>
        public void GetTax(int TaxNumber, out int TaxType, out double TaxValue, out int TaxIsPercentage,
                           out int TaxIsPerUnit)
        {
            int ErrorCode;
            ComItem.GetTax(TaxNumber, out TaxType, out TaxValue, out TaxIsPercentage, out TaxIsPerUnit, out ErrorCode);
        }

        /// <summary>
        /// FieldIndex is a raw int. SetAllFieldsEnabled passes IvatServer.ItemField members cast to
        /// int.
        /// </summary>
        public void DisableField(int FieldIndex)
        {
            int ErrorCode;
            ComItem.DisableField(FieldIndex, out ErrorCode);
        }

        /// <summary>
        /// Kept as a raw int rather than a Language, and passed to COM unchanged.
        /// </summary>
        public int CallbackLanguage
        {
            get
            {
                int ErrorCode;
                int aCallbackLanguage;

                ComItem.GetCallbackLanguage(out aCallbackLanguage, out ErrorCode);
                return aCallbackLanguage;
            }
            set
            {
                int ErrorCode;

                ComItem.SetCallbackLanguage(value, out ErrorCode);
            }
        }

        /// <summary>
        /// The int from COM is cast to ExciseProductValue without a range check, so an integer not
        /// defined in the enum still produces an ExciseProduct holding that raw value. A new object
        /// is built on every call.
        /// </summary>
        public ExciseProduct GetExciseDutyProduct(Country Country)
        {
            int ErrorCode;
            int ExciseProductValue;
            int Country_Value = (int) Country.Value;

            ComItem.GetExciseDutyProduct(Country_Value, out ExciseProductValue, out ErrorCode);

            var Result = new ExciseProduct((Enums.ExciseProductValue) ExciseProductValue);
            return Result;
        }

        /// <summary>
        /// Reads the same COM value as GetExciseDutyProduct. It returns null when that integer
        /// equals differentFromExciseValue, and otherwise a new ExciseProduct. For example, if COM
        /// reports the same integer as the enum member passed in, the caller gets null and must
        /// check for it.
        /// </summary>
        public ExciseProduct GetExciseDutyProductIfDifferent(Country Country,
                                                             Enums.ExciseProductValue differentFromExciseValue)
        {
            int ErrorCode;
            int ExciseProductValue;
            int Country_Value = (int) Country.Value;

            ComItem.GetExciseDutyProduct(Country_Value, out ExciseProductValue, out ErrorCode);

            if (ExciseProductValue == (int) differentFromExciseValue)
            {
                return null;
            }

            var Result = new ExciseProduct((Enums.ExciseProductValue) ExciseProductValue);
            return Result;
        }

        /// <summary>
        /// anExciseProduct.Value is read before the COM call, so a null argument throws
        /// NullReferenceException here.
        /// </summary>
        public void SetExciseDutyProduct(Country Country, ExciseProduct anExciseProduct)
        {
            int ErrorCode;
            int Country_Value = (int) Country.Value;

            ComItem.SetExciseDutyProduct(Country_Value, (int) anExciseProduct.Value, out ErrorCode);
        }

        /// <summary>
        /// The getter builds a new ExciseProduct on every read, which is why IsEqual compares it
        /// with Equals. The setter reads value.Value, so assigning null throws.
        /// </summary>
        public ExciseProduct StandardValueExciseDutyProduct
        {
            get
            {
                int ErrorCode;
                int aStandardValueExciseDutyProduct;

                ComItem.GetStandardValueExciseDutyProduct(out aStandardValueExciseDutyProduct, out ErrorCode);

                var Result = new ExciseProduct((Enums.ExciseProductValue) aStandardValueExciseDutyProduct);
                return Result;
            }
            set
            {
                int ErrorCode;

                ComItem.SetStandardValueExciseDutyProduct((int) value.Value, out ErrorCode);
            }
        }

        /// <summary>
        /// Unit string, passed through COM. SetAllFieldsEnabled(true) disables this field again.
        /// </summary>
        public string Unit
        {
            get
            {
                int ErrorCode;
                string Value_Renamed;

                ComItem.GetUnit(out Value_Renamed, out ErrorCode);
                return Value_Renamed;
            }
            set
            {
                int ErrorCode;

                ComItem.SetUnit(value, out ErrorCode);
            }
        }

        /// <summary>
        /// The Car properties are plain string pass-throughs to COM with no parsing.
        /// CarCilinderContent, CarPower and CarUseYear stay strings even where their contents look
        /// numeric.
        /// </summary>
        public string CarBrand
        {
            get
            {
                int ErrorCode;
                string Value_Renamed;

                ComItem.GetCarBrand(out Value_Renamed, out ErrorCode);
                return Value_Renamed;
            }
            set
            {
                int ErrorCode;

                ComItem.SetCarBrand(value, out ErrorCode);
            }
        }

        public string CarCarrosserieModel
        {
            get
            {
                int ErrorCode;
                string Value_Renamed;

                ComItem.GetCarCarrosserieModel(out Value_Renamed, out ErrorCode);
                return Value_Renamed;
            }
            set
            {
                int ErrorCode;

                ComItem.SetCarCarrosserieModel(value, out ErrorCode);
            }
        }

        public string CarChassisNumber
        {
            get
            {
                int ErrorCode;
                string Value_Renamed;

                ComItem.GetCarChassisNumber(out Value_Renamed, out ErrorCode);
                return Value_Renamed;
            }
            set
            {
                int ErrorCode;

                ComItem.SetCarChassisNumber(value, out ErrorCode);
            }
        }

        public string CarCilinderContent
        {
            get
            {
                int ErrorCode;
                string Value_Renamed;

                ComItem.GetCarCilinderContent(out Value_Renamed, out ErrorCode);
                return Value_Renamed;
            }
            set
            {
                int ErrorCode;

                ComItem.SetCarCilinderContent(value, out ErrorCode);
            }
        }

        public string CarModel
        {
            get
            {
                int ErrorCode;
                string Value_Renamed;

                ComItem.GetCarModel(out Value_Renamed, out ErrorCode);
                return Value_Renamed;
            }
            set
            {
                int ErrorCode;

                ComItem.SetCarModel(value, out ErrorCode);
            }
        }

        public string CarPower
        {
            get
            {
                int ErrorCode;
                string Value_Renamed;

                ComItem.GetCarPower(out Value_Renamed, out ErrorCode);
                return Value_Renamed;
            }
            set
            {
                int ErrorCode;

                ComItem.SetCarPower(value, out ErrorCode);
            }
        }

        public string CarUseYear
        {
            get
            {
                int ErrorCode;
                string Value_Renamed;

                ComItem.GetCarUseYear(out Value_Renamed, out ErrorCode);
                return Value_Renamed;
            }
            set
            {
                int ErrorCode;

                ComItem.SetCarUseYear(value, out ErrorCode);
            }
        }


        /// <summary>
        /// Written as 1 or 0. The getter treats only 1 as true.
        /// </summary>
        public bool OutOfVAT
        {
            get
            {
                int ErrorCode;
                int Value_Renamed;

                ComItem.GetOutOfVAT(out Value_Renamed, out ErrorCode);

                return Value_Renamed == 1;
            }
            set
            {
                int ErrorCode;

                if (value == true)
                {
                    ComItem.SetOutOfVAT(1, out ErrorCode);
                }
                else
                {
                    ComItem.SetOutOfVAT(0, out ErrorCode);
                }
            }
        }


        /// <summary>
        /// Import price held by COM. SetAllFieldsEnabled(true) disables the ItemPriceImport field
        /// again.
        /// </summary>
        public double PriceImport
        {
            get
            {
                int ErrorCode;
                double Value_Renamed;

                ComItem.GetPriceImport(out Value_Renamed, out ErrorCode);
                return Value_Renamed;
            }
            set
            {
                int ErrorCode;

                ComItem.SetPriceImport(value, out ErrorCode);
            }
        }

        /// <summary>
        /// Serializes through COM. RootTag sits between the out string and the error code,
        /// following the COM signature's order, and this class does not inspect the XML. Notes and
        /// ExtraInformation1 are held outside ComItem and are not passed to this call.
        /// </summary>
        public string GetXML(string RootTag)
        {
            int ErrorCode;
            string XMLString;

            ComItem.GetXML(out XMLString, RootTag, out ErrorCode);
            return XMLString;
        }

        /// <summary>
        /// Loads the XML into ComItem. Notes, ItemChanged and the ExtraInformation1 table are left
        /// as they were.
        /// </summary>
        public void SetXML(string XMLString)
        {
            int ErrorCode;

            ComItem.SetXML(XMLString, out ErrorCode);
        }

        /// <summary>
        /// State is the integer of a USStateValue. IsEqual and Assign loop over every value except
        /// noState.
        /// </summary>
        public string GetUSTaxCode(int State)
        {
            int ErrorCode;
            string TaxCode;

            ComItem.GetUSTaxCode(State, out TaxCode, out ErrorCode);
            return TaxCode;
        }

        /// <summary>
        /// The parameter named Rate is sent to COM as the state's tax code, the same string
        /// GetUSTaxCode returns.
        /// </summary>
        public void SetUSTaxCode(int State, string Rate)
        {
            int ErrorCode;

            ComItem.SetUSTaxCode(State, Rate, out ErrorCode);
        }

        /// <summary>
        /// Currency travels as text. The getter wraps COM's string in a new Currency on each read,
        /// and the setter sends value.GetCurrencyText(), so a null value throws before COM is
        /// called.
        /// </summary>
        public Currency CurrencyUsed
        {
            get
            {
                int ErrorCode;
                string aCurrency;

                ComItem.GetCurrency(out aCurrency, out ErrorCode);

                var Result = new Currency(aCurrency);
                return Result;
            }
            set
            {
                int ErrorCode;

                ComItem.SetCurrency(value.GetCurrencyText(), out ErrorCode);
            }
        }


        /// <summary>
        /// Per-country extra text held only in managed memory, keyed by the boxed CountryValue. It
        /// is never sent to ComItem, so ClearAllData, SetXML and SetComItem leave it as it is.
        /// </summary>
        private System.Collections.Hashtable m_ExtraInformation1 = new System.Collections.Hashtable();

        /// <summary>
        /// Overwrites any earlier text for the same country. Storing null keeps the key, so
        /// GetExtraInformation1 then returns null rather than the empty string.
        /// </summary>
        public void SetExtraInformation1(Country aCountry, string value)
        {
            m_ExtraInformation1[aCountry.Value] = value;
        }

        /// <summary>
        /// A country that was never set returns string.Empty. A country set to null returns null,
        /// because the key exists.
        /// </summary>
        public string GetExtraInformation1(Country aCountry)
        {
            if (m_ExtraInformation1.ContainsKey(aCountry.Value))
            {
                return (string) m_ExtraInformation1[aCountry.Value];
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Clears only ComItem's data. Notes, ItemChanged and the ExtraInformation1 table keep
        /// their values.
        /// </summary>
        public void ClearAllData()
        {
            int ErrorCode;

            ComItem.ClearAllData(out ErrorCode);
        }

        /// <summary>
        /// With true, all fields are first enabled, and then seven import-range fields (count,
        /// price, costs, discount, unit, import price, currency) are disabled again. The enable-all
        /// call must come first, or it would undo the individual DisableField calls. So true never
        /// leaves every field enabled. With false, every field is disabled.
        /// </summary>
        public void SetAllFieldsEnabled(bool enabled)
        {
            int ErrorCode;

            if (enabled)
            {
                //enable fields again
                ComItem.SetAllFieldsEnabledStatus(1, out ErrorCode);

                //disable fields for import ranges
                ComItem.DisableField((int) IvatServer.ItemField.ItemNumberOfItems, out ErrorCode);
                ComItem.DisableField((int) IvatServer.ItemField.ItemPrice, out ErrorCode);
                ComItem.DisableField((int) IvatServer.ItemField.ItemCostsToConsider, out ErrorCode);
                ComItem.DisableField((int) IvatServer.ItemField.ItemDiscount, out ErrorCode);
                ComItem.DisableField((int) IvatServer.ItemField.Unit, out ErrorCode);
                ComItem.DisableField((int) IvatServer.ItemField.ItemPriceImport, out ErrorCode);
                ComItem.DisableField((int) IvatServer.ItemField.Currency, out ErrorCode);
            }
            else
            {
                //disable all fields
                ComItem.SetAllFieldsEnabledStatus(0, out ErrorCode);
            }
        }

        /// <summary>
        /// Compares field by field and returns false at the first difference. Per-country checks
        /// cover every CountryValue except laNoCountry, names cover every LanguageValue, and US tax
        /// codes cover every USStateValue except noState. Doubles use exact !=, so 0.1 + 0.2
        /// against 0.3 counts as different. ItemChanged, NumberOfItemsEx, SetEngineItem's value and
        /// the individual tax entries are not compared. A null anItem throws NullReferenceException
        /// on the first property access.
        /// </summary>
        public bool IsEqual(Item anItem)
        {
            foreach (CountryValue aCountryValue in Enum.GetValues(typeof (CountryValue)))
            {
                var anCountry = new Country(aCountryValue);
                if (aCountryValue != CountryValue.laNoCountry)
                {
                    // EngineParameter1 to 3 take no country, so they give the same result on every
                    // pass of the loop; they are checked again after it.
                    if (EngineParameter1 != anItem.EngineParameter1)
                        return false;
                    if (EngineParameter2 != anItem.EngineParameter2)
                        return false;
                    if (EngineParameter3 != anItem.EngineParameter3)
                        return false;
                    if (GetIsGood(anCountry) != anItem.GetIsGood(anCountry))
                        return false;
                    // Both sides go through GetVATCode, so two countries that both report COM
                    // error 1 compare equal as "U".
                    if (GetVATCode(anCountry) != anItem.GetVATCode(anCountry))
                        return false;
                    if (GetDeductibleVAT(anCountry) != anItem.GetDeductibleVAT(anCountry))
                        return false;
                    if (GetExciseDuty(anCountry) != anItem.GetExciseDuty(anCountry))
                        return false;
                    if (GetImportDuty(anCountry) != anItem.GetImportDuty(anCountry))
                        return false;
                    if (GetVATWarehouse(anCountry) != anItem.GetVATWarehouse(anCountry))
                        return false;
                    // GetExciseDutyProduct always returns a new object, so Equals is used here,
                    // not ==. The ExtraInformation1 strings compare by content with !=.
                    if (GetExciseDutyProduct(anCountry).Equals(anItem.GetExciseDutyProduct(anCountry)) == false)
                        return false;
                    if (GetExtraInformation1(anCountry) != anItem.GetExtraInformation1(anCountry))
                        return false;
                }
            }
            // Item names are compared for every LanguageValue, with no value skipped.
            foreach (LanguageValue aLanguageValue in Enum.GetValues(typeof (LanguageValue)))
            {
                var anLanguage = new Language(aLanguageValue);
                if (GetItemName(anLanguage) != anItem.GetItemName(anLanguage))
                    return false;
            }
            if (ItemCode != anItem.ItemCode)
            {
                return false;
            }
            if (Discount != anItem.Discount)
            {
                return false;
            }
            if (IntrastatCode != anItem.IntrastatCode)
            {
                return false;
            }
            if (NumberOfItems != anItem.NumberOfItems)
            {
                return false;
            }
            if (Price != anItem.Price)
            {
                return false;
            }
            if (ItemIndex != anItem.ItemIndex)
            {
                return false;
            }
            if (EngineParameter1 != anItem.EngineParameter1)
            {
                return false;
            }
            if (EngineParameter2 != anItem.EngineParameter2)
            {
                return false;
            }
            if (TaricCode != anItem.TaricCode)
            {
                return false;
            }
            if (VATATID != anItem.VATATID)
            {
                return false;
            }
            if (CPCCode != anItem.CPCCode)
            {
                return false;
            }
            if (LocalCode != anItem.LocalCode)
            {
                return false;
            }
            if (StandardValueDeductibleVAT != anItem.StandardValueDeductibleVAT)
            {
                return false;
            }
            if (StandardValueExciseDuty != anItem.StandardValueExciseDuty)
            {
                return false;
            }
            if (StandardValueImportDuty != anItem.StandardValueImportDuty)
            {
                return false;
            }
            if (StandardValueIsGood != anItem.StandardValueIsGood)
            {
                return false;
            }
            if (StandardValueVATCode != anItem.StandardValueVATCode)
            {
                return false;
            }
            if (StandardValueVATWarehouse != anItem.StandardValueVATWarehouse)
            {
                return false;
            }
            // Only the Date parts are compared. GetStartDate already returns midnight, and an
            // invalid COM date throws here rather than producing false.
            DateTime aStartDate = GetStartDate();
            if (aStartDate.Date != anItem.GetStartDate().Date)
            {
                return false;
            }
            if (Costs != anItem.Costs)
            {
                return false;
            }
            if (EngineParameter3 != anItem.EngineParameter3)
            {
                return false;
            }
            // Only the number of taxes is compared, not the entries GetTax would return.
            if (NumberOfTaxes != anItem.NumberOfTaxes)
            {
                return false;
            }
            if (Notes != anItem.Notes)
            {
                return false;
            }
            if (CallbackLanguage != anItem.CallbackLanguage)
            {
                return false;
            }
            // StandardValueExciseDutyProduct and CurrencyUsed build new objects on every read, so
            // they are compared with Equals.
            if (StandardValueExciseDutyProduct.Equals(anItem.StandardValueExciseDutyProduct) == false)
            {
                return false;
            }
            if (Unit != anItem.Unit)
            {
                return false;
            }
            if (CarBrand != anItem.CarBrand)
            {
                return false;
            }
            if (CarCarrosserieModel != anItem.CarCarrosserieModel)
            {
                return false;
            }
            if (CarChassisNumber != anItem.CarChassisNumber)
            {
                return false;
            }
            if (CarCilinderContent != anItem.CarCilinderContent)
            {
                return false;
            }
            if (CarModel != anItem.CarModel)
            {
                return false;
            }
            if (CarPower != anItem.CarPower)
            {
                return false;
            }
            if (CarUseYear != anItem.CarUseYear)
            {
                return false;
            }
            if (OutOfVAT != anItem.OutOfVAT)
            {
                return false;
            }

            if (PriceImport != anItem.PriceImport)
            {
                return false;
            }
            if (CurrencyUsed.Equals(anItem.CurrencyUsed) == false)
            {
                return false;
            }
            // US tax codes are compared by state integer, using the same state set that Assign
            // copies.
            foreach (USStateValue aUSStateValue in Enum.GetValues(typeof (USStateValue)))
            {
                var aUSState = new USState(aUSStateValue);
                if (aUSStateValue != USStateValue.noState)
                {
                    if (GetUSTaxCode((int) aUSState.Value) != anItem.GetUSTaxCode((int) aUSState.Value))
                        return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Copies sourceItem into this item by reading each source getter and calling the matching
        /// setter here. It follows the groups IsEqual checks: per country except laNoCountry, per
        /// language, the scalar properties, then US states except noState. Each Item keeps its own
        /// ComItem, so this is a data copy, not a shared reference. ItemChanged is copied as well.
        /// NumberOfItemsEx, tax entries, the SetEngineItem value and disabled fields are not
        /// copied.
        /// </summary>
        public void Assign(Item sourceItem)
        {
            //Country
            foreach (CountryValue aCountryValue in Enum.GetValues(typeof (CountryValue)))
            {
                var anCountry = new Country(aCountryValue);
                if (aCountryValue != CountryValue.laNoCountry)
                {
                    SetIsGood(anCountry, sourceItem.GetIsGood(anCountry));

                    // GetVATCode maps COM error 1 to "U", so a country with no VAT code in the
                    // source gets "U" written here rather than being left empty.
                    string s1 = sourceItem.GetVATCode(anCountry);
                    SetVATCode(anCountry, s1);

                    double d2 = sourceItem.GetDeductibleVAT(anCountry);
                    SetDeductibleVAT(anCountry, d2);

                    SetExciseDuty(anCountry, sourceItem.GetExciseDuty(anCountry));
                    SetImportDuty(anCountry, sourceItem.GetImportDuty(anCountry));
                    SetVATWarehouse(anCountry, sourceItem.GetVATWarehouse(anCountry));
                    // GetExciseDutyProduct always builds a new object, so SetExciseDutyProduct
                    // never receives null from this line.
                    SetExciseDutyProduct(anCountry, sourceItem.GetExciseDutyProduct(anCountry));
                    SetExtraInformation1(anCountry, sourceItem.GetExtraInformation1(anCountry));
                }
            }

            //Language
            foreach (LanguageValue aLanguageValue in Enum.GetValues(typeof (LanguageValue)))
            {
                var anLanguage = new Language(aLanguageValue);
                string s = sourceItem.GetItemName(anLanguage);
                // SetItemName is virtual, so a subclass override runs for each language during the
                // copy.
                SetItemName(s, anLanguage);
            }

            // Scalar fields are copied one at a time, each as a COM read on the source and a COM
            // write on this item. An exception part way through leaves the earlier fields already
            // copied.
            ItemCode = sourceItem.ItemCode;
            Discount = sourceItem.Discount;
            IntrastatCode = sourceItem.IntrastatCode;
            NumberOfItems = sourceItem.NumberOfItems;
            Price = sourceItem.Price;
            ItemIndex = sourceItem.ItemIndex;
            EngineParameter1 = sourceItem.EngineParameter1;
            EngineParameter2 = sourceItem.EngineParameter2;
            TaricCode = sourceItem.TaricCode;
            VATATID = sourceItem.VATATID;
            CPCCode = sourceItem.CPCCode;
            LocalCode = sourceItem.LocalCode;
            StandardValueDeductibleVAT = sourceItem.StandardValueDeductibleVAT;
            StandardValueExciseDuty = sourceItem.StandardValueExciseDuty;
            StandardValueImportDuty = sourceItem.StandardValueImportDuty;
            StandardValueIsGood = sourceItem.StandardValueIsGood;
            StandardValueVATCode = sourceItem.StandardValueVATCode;
            StandardValueVATWarehouse = sourceItem.StandardValueVATWarehouse;
            Notes = sourceItem.Notes;
            // Goes through GetStartDate, so a source with an invalid COM date throws here and
            // stops the copy, with the fields after this line not yet copied.
            SetStartDate(sourceItem.GetStartDate());
            Costs = sourceItem.Costs;
            EngineParameter3 = sourceItem.EngineParameter3;
            // Copies the managed flag directly, so this item takes on the source's changed state
            // rather than keeping its own.
            ItemChanged = sourceItem.ItemChanged;
            CallbackLanguage = sourceItem.CallbackLanguage;
            StandardValueExciseDutyProduct = sourceItem.StandardValueExciseDutyProduct;
            Unit = sourceItem.Unit;
            CarBrand = sourceItem.CarBrand;
            CarCarrosserieModel = sourceItem.CarCarrosserieModel;
            CarChassisNumber = sourceItem.CarChassisNumber;
            CarCilinderContent = sourceItem.CarCilinderContent;
            CarModel = sourceItem.CarModel;
            CarPower = sourceItem.CarPower;
            CarUseYear = sourceItem.CarUseYear;
            OutOfVAT = sourceItem.OutOfVAT;
            PriceImport = sourceItem.PriceImport;
            // Copied through the currency text: the source's getter builds a Currency, and this
            // setter sends its GetCurrencyText().
            CurrencyUsed = sourceItem.CurrencyUsed;

            // Copies each state's tax code by integer, skipping noState as IsEqual does.
            foreach (USStateValue aUSStateValue in Enum.GetValues(typeof (USStateValue)))
            {
                var anUSState = new USState(aUSStateValue);
                if (aUSStateValue != USStateValue.noState)
                {
                    string aUSStateRate = sourceItem.GetUSTaxCode((int) anUSState.Value);

                    SetUSTaxCode((int) anUSState.Value, aUSStateRate);
                }
            }
        }
    }
}
