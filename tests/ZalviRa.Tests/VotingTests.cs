/*
 * Runs the voting program from start to finish: SMS texts are queued with GsmCommMain.ReceiveSms
 * on named ports before the program starts, and MainViewModel then counts votes, writes a
 * statistics XML file of "line" elements with a "calls" attribute, and writes a log. Other tests
 * save a project and open it in a new program, write settings to the registry and read them back,
 * check the validation rules, check connection failure on a port with no phone, and check the
 * licence result. Each test works in its own temporary folder, and WaitFor polls while the
 * background work runs.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using DRANEZA.Common.Log;
using DRANEZA.Common.Models;
using DRANEZA.Common.Security;
using GsmComm.GsmCommunication;
using Microsoft.Win32;
using Xunit;
using ZalviRa.Helpers;
using ZalviRa.Models;
using ZalviRa.ViewModels;

namespace ZalviRa.Tests
{
    public class VotingTests
    {
        private static string NewFolder()
        {
            // A unique folder per test keeps statistics and log files apart.
            string folder = Path.Combine(Path.GetTempPath(), "ZalviRa.Tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        private static string ReadShared(string fileName)
        {
            // Sharing ReadWrite lets the log be read while the program may still hold it open for
            // writing.
            using (var stream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (var reader = new StreamReader(stream))
                return reader.ReadToEnd();
        }

        private static void WaitFor(Func<bool> condition)
        {
            Stopwatch watch = Stopwatch.StartNew();
            // Gives up after 15 seconds, so an unmet condition ends in a failed assertion and not
            // a hang.
            while (!condition() && watch.Elapsed < TimeSpan.FromSeconds(15))
                Thread.Sleep(50);
        }

        private static MainViewModel NewProgram(string folder)
        {
            // Setting the log folder puts the log file in the test folder, where the test expects
            // to find exactly one *.log file.
            var settings = new ProgramSettingsModel { LogFileFolder = folder };
            return new MainViewModel(settings);
        }

        [Fact]
        public void SingleVoting_CountsSmsTexts_WritesStatisticsAndLog()
        {
            string folder = NewFolder();
            // "yes" and "YES" both match the variant text "Yes", so matching ignores case and
            // variant 1 gets 2 votes.
            GsmCommMain.ReceiveSms("ZT_SINGLE", "79001112233", "yes");
            GsmCommMain.ReceiveSms("ZT_SINGLE", "79001112244", "YES");
            // "no" gives variant 2 one vote. "maybe" matches no variant and is not counted.
            GsmCommMain.ReceiveSms("ZT_SINGLE", "79001112255", "no");
            GsmCommMain.ReceiveSms("ZT_SINGLE", "79001112266", "maybe");

            MainViewModel program = NewProgram(folder);
            // A new program starts with a single voting model, so no VotingType is set.
            var model = (SingleVotingModel)program.VotingModel;
            model.StatisticFileName = Path.Combine(folder, "stat.mst");
            model.PhoneNumber = "79000000001";
            model.ComPortName = "ZT_SINGLE";
            model.Variants[0].Used = true;
            model.Variants[0].SmsText = "Yes";
            model.Variants[1].Used = true;
            model.Variants[1].SmsText = "no";

            program.Start();
            Assert.True(program.Run);
            // The statistics file appearing is the signal that counting has run.
            WaitFor(() => File.Exists(model.StatisticFileName));
            program.Stop();

            Assert.False(program.Run);
            // Stop also disconnects the phone.
            Assert.False(model.PhoneModel.Connected);
            var calls = XElement.Load(model.StatisticFileName).Elements("line").Select(l => (int)l.Attribute("calls"));
            // There are eight lines, one per variant slot, and unused slots report 0.
            Assert.Equal(new[] { 2, 1, 0, 0, 0, 0, 0, 0 }, calls);
            string log = ReadShared(Directory.GetFiles(folder, "*.log").Single());
            // The log numbers variants from 1.
            Assert.Contains("Vote count for 1 Variant is 2", log);
        }

        [Fact]
        public void MultiVoting_CountsEveryMessagePerPhone()
        {
            string folder = NewFolder();
            // In multi voting every message on a variant's port counts, whatever its text.
            GsmCommMain.ReceiveSms("ZT_MULTI1", "79001112233", "any");
            GsmCommMain.ReceiveSms("ZT_MULTI1", "79001112244", "text");
            // An empty text still counts, giving the second variant 1 vote.
            GsmCommMain.ReceiveSms("ZT_MULTI2", "79001112255", "");

            MainViewModel program = NewProgram(folder);
            program.VotingType = enumVotingType.Multi;
            var model = (MultiVotingModel)program.VotingModel;
            model.StatisticFileName = Path.Combine(folder, "stat.mst");
            for (int i = 0; i < 2; i++)
            {
                model.Variants[i].Used = true;
                model.Variants[i].PhoneNumber = "7900000000" + i;
                model.Variants[i].ComPortName = "ZT_MULTI" + (i + 1);
            }

            program.Start();
            // Waits for both counts and the statistics file, because the file alone doesn't show
            // that both ports have been read.
            WaitFor(() => model.Variants[0].VoteCount == 2 && model.Variants[1].VoteCount == 1 && File.Exists(model.StatisticFileName));
            program.Stop();

            var calls = XElement.Load(model.StatisticFileName).Elements("line").Select(l => (int)l.Attribute("calls"));
            Assert.Equal(new[] { 2, 1, 0, 0, 0, 0, 0, 0 }, calls);
        }

        [Fact]
        public void Project_SavedAndOpened_KeepsVotingSettings()
        {
            string folder = NewFolder();
            MainViewModel program = NewProgram(folder);
            program.VotingType = enumVotingType.Multi;
            var model = (MultiVotingModel)program.VotingModel;
            model.StatisticFileName = Path.Combine(folder, "stat.mst");
            model.RefreshTimeout = 7;
            model.Variants[2].Used = true;
            model.Variants[2].PhoneNumber = "79001234567";
            model.Variants[2].ComPortName = "COM5";
            model.Variants[2].ComPortBaudRate = 9600;
            string project = Path.Combine(folder, "vote.gmproj");
            // Saving writes the voting type, the statistics file, the refresh timeout and each
            // variant's settings.
            program.Save(project);

            MainViewModel opened = NewProgram(folder);
            // The project is opened in a new program instance, so every value checked below comes
            // from the file.
            opened.Load(project);

            Assert.Equal(enumVotingType.Multi, opened.VotingType);
            var loaded = (MultiVotingModel)opened.VotingModel;
            Assert.Equal(model.StatisticFileName, loaded.StatisticFileName);
            Assert.Equal(7, loaded.RefreshTimeout);
            Assert.Equal(new[] { false, false, true }, loaded.Variants.Take(3).Select(v => v.Used));
            Assert.Equal("79001234567", loaded.Variants[2].PhoneNumber);
            // The port name comes back through the variant's PhoneModel.
            Assert.Equal("COM5", loaded.Variants[2].PhoneModel.ComPortName);
            Assert.Equal(9600, loaded.Variants[2].ComPortBaudRate);
            Assert.True(loaded.Valid);
            // A project that has just been opened is not marked as modified.
            Assert.False(opened.Modified);
        }

        [Fact]
        public void ProgramSettings_SavedToRegistry_AreReadBack()
        {
            var settings = new ProgramSettingsModel();
            // After LoadLanguages the default log folder exists, as the next assertion checks.
            settings.LoadLanguages();
            Assert.True(Directory.Exists(settings.LogFileFolder));
            settings.LogFileFolder = NewFolder();
            settings.RemoveSmsOnDisconnect = true;
            // A new instance reads the values back, so they come from the registry and not from
            // memory.
            settings.SaveToRegistry();

            var read = new ProgramSettingsModel();
            read.LoadFromRegistry();

            Assert.Equal(settings.LogFileFolder, read.LogFileFolder);
            Assert.True(read.RemoveSmsOnDisconnect);
        }

        [Fact]
        public void Validation_RejectsBadPhoneAndSharedPort()
        {
            // The leading "+" makes the phone number invalid, and the indexer returns a non-empty
            // error for PhoneNumber.
            var single = new SingleVotingModel(LogManager.Logger) { StatisticFileName = "stat.mst", ComPortName = "COM1", PhoneNumber = "+79001234567" };
            single.Variants[0].Used = true;
            single.Variants[0].SmsText = "yes";
            Assert.False(single.Valid);
            Assert.False(string.IsNullOrEmpty(single["PhoneNumber"]));
            single.PhoneNumber = "79001234567";
            Assert.True(single.Valid);

            var multi = new MultiVotingModel(LogManager.Logger) { StatisticFileName = "stat.mst" };
            for (int i = 0; i < 2; i++)
            {
                multi.Variants[i].Used = true;
                multi.Variants[i].PhoneNumber = "7900000000" + i;
                // "COM3" and "com3" count as the same shared port, so the comparison ignores case
                // and the model is invalid.
                multi.Variants[i].ComPortName = i == 0 ? "COM3" : "com3";
            }
            Assert.False(multi.Valid);
            multi.Variants[1].ComPortName = "COM4";
            Assert.True(multi.Valid);
        }

        [Fact]
        public void Phone_PortWithoutPhone_FailsToConnect()
        {
            // This port has no phone on it.
            var phone = new PhoneModel { PhoneNumber = "79001234567", ComPortName = "ZT_NOPHONE" };

            // Asking for messages fails: the result is null and the model reports PhoneError and
            // not Connected.
            Assert.Null(phone.GetAllMessages());
            Assert.False(phone.Connected);
            Assert.True(phone.PhoneError);
        }

        [Fact]
        public void LicenceCheck_Refuses()
        {
            // CheckSoftwareID returns false when these tests run.
            Assert.False(SecurityHelper.CheckSoftwareID());
        }
    }
}
