/*
 * Runs multi-phone voting over a list of MultiVariantModel instances, each bound to its own phone,
 * where every SMS read from a used variant's phone counts as one vote. The model passes itself to
 * each variant as both the port validator and the collection validator, so a variant's port check
 * looks at its siblings. WorkingFunc polls the phones and, once RefreshTimeoutTS has passed,
 * writes statistics from VarsForGenerator. VarsForGenerator holds the same objects as Variants,
 * typed as the base class. Load, Save and Clone rebuild both lists together so they stay in step.
 */
using GsmComm.GsmCommunication;
using DRANEZA.Common.Log;
using ZalviRa.Interfaces;
using ZalviRa.Localization;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace ZalviRa.Models
{
    class MultiVotingModel : VotingModelBase, IMultiDataValidator
    {
        //--fields----------------------------------------------
        private readonly List<MultiVariantModel> _variants = new List<MultiVariantModel>();
        /// <summary>
        /// Same objects as _variants, typed as VariantModelBase for StatFileGenerator; every add
        /// and clear in this class is done on both lists.
        /// </summary>
        private readonly List<VariantModelBase> _varsForGenerator = new List<VariantModelBase>();
        private static readonly String VariantElementName = "Variant";

        //--props-----------------------------------------------
        public List<MultiVariantModel> Variants
        {
            get
            {
                return _variants;
            }
        }

        public List<VariantModelBase> VarsForGenerator
        {
            get
            {
                return _varsForGenerator;
            }
        }

        //--constructors-----------------------------------------
        public MultiVotingModel(Logger logger)
            : base (logger)
        {
            Title = Helper.ResolveString("Title_MultiVotingModel");
            for (Int32 i = 0; i < VariantsCount; i++)
            {
                // Variants are numbered from 1, and passing this twice makes this model both
                // validators of the variant.
                MultiVariantModel mvm = new MultiVariantModel(String.Format(Helper.ResolveString("Template_VariantName"), i + 1), i + 1, this, this);
                mvm.ValidateProperties();
                this.Variants.Add(mvm);
                VarsForGenerator.Add(mvm);
            }
            this.ValidateProperties();
            ValidateAll();
        }

        //--methods----------------------------------------------
        public void Disconnect()
        {
            this.Variants.ForEach(v =>
            {
                // The program setting is read at the moment of disconnect and copied into each
                // phone before it disconnects.
                v.PhoneModel.RemoveSmsOnDisconnect = ProgramSettings.RemoveSmsOnDisconnect;
                v.PhoneModel.Disconnect();
            });
        }

        internal override void OnStart()
        {
        }

        internal override void OnStop()
        {
        }

        internal override void OnStopInternal()
        {
        }

        internal override void WorkingFunc()
        {
            String strInfo;
            foreach (MultiVariantModel mvm in this.Variants)
            {
                if (!mvm.Used)
                    continue;
                // Each returned message counts as one vote; a null or empty result leaves the
                // count unchanged.
                List<DecodedShortMessage> dsml = mvm.PhoneModel.GetAllMessages();
                if (dsml != null && dsml.Count > 0)
                {
                    mvm.VoteCount += dsml.Count;
                    strInfo = String.Format("Vote count for {0} is {1}", mvm.Name, mvm.VoteCount);
                    Logger.LogText(strInfo);
                }
            }

            try
            {
                // Statistics are written at most once per RefreshTimeoutTS; failures in writing
                // are logged and not rethrown.
                if (DateTime.Now - LastRefreshTime > RefreshTimeoutTS)
                {
                    StatFileGenerator.GenerateFile(StatisticFileName, VarsForGenerator);
                    LastRefreshTime = DateTime.Now;
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
        }

        public override void OnLanguageChanged()
        {
            Title = Helper.ResolveString("Title_MultiVotingModel");
            for (Int32 i = 0; i < Variants.Count; i++)
            {
                // Names depend on list position, not the stored number, and are rebuilt from the
                // template of the newly selected language.
                Variants[i].Name = String.Format(Helper.ResolveString("Template_VariantName"), i + 1);
            }
        }

        public Boolean ValidateComPort(String comPort)
        {
            // The variant being checked counts itself, hence the limit of 2: true means at most
            // one used variant has this name. Example: used variants on "COM3" and "com3" give a
            // count of 2, so the result is false.
            return this.Variants.Where(v => v.Used && String.Compare(v.ComPortName, comPort, true) == 0).Count() < 2;
        }

        public override void ValidateAll()
        {
            this.Variants.ForEach(v => v.ValidateProperties());
            // Valid needs no errors of its own, at least one used variant, and no used variant
            // with errors; errors on unused variants are ignored.
            Valid = !HasErrors && this.Variants.Any(v => v.Used) && !this.Variants.Any(v => v.Used && v.HasErrors);
        }

        public override void Load(XElement customElement)
        {
            if (customElement == null)
                return;
            // The variant count comes from the Variant children in the XML, not from
            // VariantsCount; no children leave both lists empty.
            this.Variants.Clear();
            VarsForGenerator.Clear();
            Int32 i = 0;
            foreach (XElement element in customElement.Elements(VariantElementName))
            {
                MultiVariantModel mvm = new MultiVariantModel(String.Format(Helper.ResolveString("Template_VariantName"), i + 1), i + 1, this, this);
                mvm.Load(element);
                // Validation runs after Load so the checks see every loaded value.
                mvm.ValidateProperties();
                Variants.Add(mvm);
                VarsForGenerator.Add(mvm);
                i++;
            }
            base.Load(customElement);
        }

        public override void Save(XElement customElement)
        {
            if (customElement == null)
                return;
            foreach (MultiVariantModel mvm in this.Variants)
            {
                XElement varElement = new XElement(VariantElementName);
                customElement.Add(varElement);
                mvm.Save(varElement);
            }
            base.Save(customElement);
        }

        public override Object Clone()
        {
            // The constructor builds a default variant set, which is cleared and replaced below.
            MultiVotingModel newObj = new MultiVotingModel(Logger)
            {
                StatisticFileName = this.StatisticFileName,
                RefreshTimeout = this.RefreshTimeout,
                StatFileGenerator = this.StatFileGenerator
            };
            newObj.Variants.Clear();
            newObj.VarsForGenerator.Clear();
            this.Variants.ForEach(v =>
            {
                // Copies take newObj as validator, so port checks in the clone look at the clone's
                // own list.
                MultiVariantModel mvm = new MultiVariantModel(v, newObj, newObj);
                newObj.Variants.Add(mvm);
                newObj.VarsForGenerator.Add(mvm);
            });

            newObj.ValidateProperties();
            newObj.ValidateAll();
            return newObj;
        }
    }
}
