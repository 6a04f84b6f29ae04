/*
 * Saving runs validation first. Save calls Validate, which by default clears Errors, lets
 * ValidateInternal add messages, and succeeds only when Errors is then empty. SaveInternal runs
 * only after that; otherwise Save throws.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Linq;
using System.Windows;
using ZalroZa;
using ZalroZa.Interface;

namespace ZalroZa.Library
{
	public class CloudModel
	{
        public void Save()
        {
            if (!Validate(true))
            {
                throw new Exception("Something went wrong.");
            }
            SaveInternal();
        }

        public virtual void SaveInternal()
        {
            
        }

        /// <summary>
        /// With clearErrors false, messages already in Errors are kept, and they alone make
        /// validation fail.
        /// </summary>
        public bool Validate(bool clearErrors = true)
        {
            if (clearErrors)
            {
                this.Errors.Clear();
            }
            ValidateInternal();
            if (this.Errors.Count() > 0) { return false; }
            return true;
        }

        public virtual void ValidateInternal()
        {
        }

        public MessagesList Errors = new MessagesList();
	}
}
