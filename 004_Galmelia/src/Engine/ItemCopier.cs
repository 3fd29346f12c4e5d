using System;
using Galmelia.Globalization;
using Galmelia.Engine.Items;

namespace Galmelia.Engine
{
    public class ItemCopier
    {
        public static Item Copy(Item copyItem, int copyFromProjectID, int copyToProjectID, Language languageForCheck)
        {
            // create the copy
            Item newItem = new Item();
            newItem.Assign(copyItem);

            // -1 marks the copy as a new item that has no stored code yet.
            newItem.ItemCode = -1;

            if (copyFromProjectID == copyToProjectID)
            {
                /* When you don't select a project, ItemCopier.Copy copies from and to the same project.
                 * When copying from and to the same project, this code will test if ALL language types end with a bracketed number,
                 * in which case it will remove the number, so that the new item will have the same name and move to a new number.
                 * If it only tests for the number at the end of the selected language, only that language will lose the number and
                 * get a different name.
                 */
                bool AllLanguageTypesEndWithNumber = true;
                foreach (Globalization.Enums.LanguageValue LV in Enum.GetValues(typeof(Globalization.Enums.LanguageValue)))
                {
                    Language ActualLanguage = new Language(LV);
                    string ActualItemName = newItem.GetItemName(ActualLanguage);
                    // A single language whose name has no "(n)" suffix, or an empty name, is
                    // enough to keep every suffix in place.
                    if (ItemCopier.GetNumberFromName(ActualItemName) <= 0)
                    {
                        AllLanguageTypesEndWithNumber = false;
                        break;
                    }
                }
                if (AllLanguageTypesEndWithNumber)
                {
                    foreach (Globalization.Enums.LanguageValue LV in Enum.GetValues(typeof(Globalization.Enums.LanguageValue)))
                    {
                        Language ActualLanguage = new Language(LV);
                        string ActualItemName = newItem.GetItemName(ActualLanguage);
                        string TmpItemName = "";
                        if (ActualItemName != "")
                        {
                            // The suffix is removed in every language, so all names then get the
                            // same new number from SetItemNumber.
                            ItemCopier.RemoveNumberFromName(ActualItemName, out TmpItemName);
                            if (ActualItemName != TmpItemName)
                            {
                                newItem.SetItemName(TmpItemName, ActualLanguage);
                            }
                        }
                    }
                }
                
                // rename and renumber it
                SetItemNumber(newItem, copyToProjectID, languageForCheck);

                // Reset again after the renaming, so the copy is still stored as a new item.
                newItem.ItemCode = -1;
            }
            else
            {
                // is the item with this number possibly already present in the destination project?
                ItemDataModule itemDataModule = new ItemDataModule();
                // The clash check uses only the name in languageForCheck. With no clash, the copy
                // keeps its name unchanged.
                int existingItemID = itemDataModule.GetItemID(copyToProjectID, newItem.GetItemName(languageForCheck));
                if (existingItemID > 0)
                {
                    // if so, rename and renumber it
                    SetItemNumber(newItem, copyToProjectID, languageForCheck);
                }
            }
            return newItem;
        }

        private static void SetItemNumber(Item item, int projectID, Language languageUsed)
        {
            // find the lowest available item number in this project
            ItemDataModule itemDataModule = new ItemDataModule();
            string itemName = item.GetItemName(languageUsed);
            int itemNumber = 1;
            // Tries "(1)", "(2)" and so on until the name with that suffix is free in the project.
            // Only languageUsed is checked, so other languages can still clash.
            while (itemDataModule.GetItemID(projectID, itemName + "(" + itemNumber + ")") > 0)
            {
                itemNumber++;
            }

            Language ActualLanguage;
            foreach (Globalization.Enums.LanguageValue LV in Enum.GetValues(typeof(Globalization.Enums.LanguageValue)))
            {
                ActualLanguage = new Language(LV);
                itemName = item.GetItemName(ActualLanguage);
                // Empty names are left empty, so they do not turn into just "(n)".
                if (!String.IsNullOrEmpty(itemName))
                {
                    //give all languages a different name
                    item.SetItemName(itemName + "(" + itemNumber + ")", ActualLanguage);
                }
            }

        }
        private static void RemoveNumberFromName(string projectMemberName, out string newName)
        {
            // Returns "" when there is no trailing suffix. The caller treats that as no change
            // only because it compares the result with the input.
            newName = "";
            if (projectMemberName.Length > 0)
            {

                int begin = projectMemberName.LastIndexOf("(");
                int end = projectMemberName.LastIndexOf(")");

                // begin > 0 means a name made only of a bracketed part, such as "(3)", is not
                // stripped.
                if((begin > 0) && (begin < end) && (end == projectMemberName.Length -1))
                {
                    // if the bracket is in the name
                    // and the closing is after the openning
                    // and the closing bracket is the last character,
                    // delete the bracketed part from the name
                    newName = projectMemberName.Substring(0, begin);

                }
            }
        }

        private static int GetNumberFromName(string projectMemberName)
        {
            if (projectMemberName.Length > 0)
            {

                int begin = projectMemberName.LastIndexOf("(");
                int end = projectMemberName.LastIndexOf(")");

                if ((begin > 0) && (begin < end) && (end == projectMemberName.Length - 1))
                {
                    // if the bracket is in the name
                    // and the closing is after the openning
                    // and the closing bracket is the last character,
                    // return the number between the brackets
                    try
                    {
                        string tempNumberString = projectMemberName.Substring(begin + 1, end - begin - 1);

                        // Text that is not a number between the brackets, or one too large for an
                        // int, falls into the catch and gives -1. "(0)" gives 0, which callers
                        // also treat as no number.
                        int newNumber = Convert.ToInt32(tempNumberString);
                        return newNumber;
                    }
                    catch
                    {
                        return -1;
                    }
                }
                else
                {
                    return -1;
                }
                
            }
            else
            {
                return -1;
            }
        }
    }
}
