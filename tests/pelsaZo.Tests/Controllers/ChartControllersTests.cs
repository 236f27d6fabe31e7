/*
 * Checks three things about the chart's controllers, each test with its own objects and no shared
 * state. Annotations go through SecondarySurveyController's static serialize and deserialize
 * helpers and must read back as built, while a serialized object of another type must be refused.
 * Two CBDefaultController instances save through a stub service whose first save blocks until the
 * test releases it, and both rows must still be saved. A Messenger recipient that drops one
 * message type must keep its other registration.
 */
using pelsaZo.Application.Controllers;
using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Application.ViewModels;
using pelsaZo.Data.Repositories;
using pelsaZo.Domain;
using pelsaZo.Framework.Messaging;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using Xunit;

namespace pelsaZo.Tests.Controllers
{
    /// <summary>
    /// What the chart's controllers keep in the chart's rows: the body annotations of the secondary
    /// survey, and the chart builder defaults' page row.
    /// </summary>
    public class ChartControllersTests
    {
        [Fact]
        public void StoredAnnotations_ReadBackAsSaved_AndABlobOfAnotherTypeIsRefused()
        {
            // One item in each of the four annotation collections, so that every collection's
            // round trip is checked.
            var front = new Annotations();
            front.TextAnnotations.Add(new TextAnnotation { Text = "abrasion", Location = new System.Windows.Point(10, 20) });
            front.RuleOf9Annotations.Add(new RuleOf9Annotation { BodyPart = 3, DegreeOfBurn = 2 });
            var stroke = new FreehandAnnotation { BurnStrokes = new[] { new[] { new System.Windows.Point(1, 2) } } };
            stroke.ThicknessCollection.Add(new System.Windows.Size(2, 2));
            stroke.StrokeColorCollection.Add(new Color { Alpha = 255, Red = 200 });
            // A null fill colour is kept as an entry, so the round trip also has to carry a null
            // list element.
            stroke.FillColorCollection.Add(null);
            front.FreehandAnnotations.Add(stroke);
            front.TBSAAnnotations.Add(new TBSAAnnotation { BodyPart = 4, ACollection = new System.Collections.ObjectModel.Collection<byte> { 9 } });

            // Both forms are read back and checked against the same values: the dictionary keyed
            // by body view and the single Annotations.
            var all = SecondarySurveyController.GetDeserializedAllAnnotations(
                SecondarySurveyController.GetSerializedAllAnnotations(new Dictionary<HumanBodyView, Annotations> { { HumanBodyView.Front, front } }));
            var burn = SecondarySurveyController.GetDeserializedAnnotations(SecondarySurveyController.GetSerializedAnnotations(front));

            foreach (var read in new[] { all[HumanBodyView.Front], burn })
            {
                Assert.Equal("abrasion", read.TextAnnotations.Single().Text);
                Assert.Equal(20, read.TextAnnotations.Single().Location.Y);
                Assert.Equal(2, read.RuleOf9Annotations.Single().DegreeOfBurn);
                Assert.Equal(2, read.FreehandAnnotations.Single().BurnStrokes[0][0].Y);
                Assert.Equal(200, read.FreehandAnnotations.Single().StrokeColorCollection[0].Red);
                Assert.Equal(9, read.TBSAAnnotations.Single().ACollection[0]);
            }

            // Version is serialized with BinaryFormatter. Both readers must throw
            // SerializationException for it rather than hand back an object of the wrong type.
            var other = new MemoryStream();
            new BinaryFormatter().Serialize(other, new Version(1, 2));
            Assert.Throws<SerializationException>(() => SecondarySurveyController.GetDeserializedAnnotations(other.ToArray()));
            Assert.Throws<SerializationException>(() => SecondarySurveyController.GetDeserializedAllAnnotations(other.ToArray()));
        }

        /// <summary>The defaults' service, whose first save takes its time.</summary>
        private class SlowSaveService : ICBDefaultService
        {
            /// <summary>
            /// Set when the first save begins. The test then knows a save is in flight before it
            /// builds the second controller.
            /// </summary>
            public readonly ManualResetEventSlim FirstSaveStarted = new ManualResetEventSlim();
            /// <summary>
            /// Holds the first save until the test sets it.
            /// </summary>
            public readonly ManualResetEventSlim FirstSaveMayEnd = new ManualResetEventSlim();
            /// <summary>
            /// Collects each saved row's CBE_CATEGORY. Every access is under a lock on this list
            /// because saves may run on different threads.
            /// </summary>
            public readonly List<object> SavedCategories = new List<object>();
            private int saves;

            /// <summary>
            /// "Cardiac" gives page id 1 and any other name gives 2, so each controller's saved
            /// category shows which page it used.
            /// </summary>
            public decimal GetSelectedPageId(string pageDisplayName) { return pageDisplayName == "Cardiac" ? 1 : 2; }
            public TableRow GetTableRow(string tableName, Dictionary<string, object> criteria) { return new TableRow(tableName); }
            public CBDefault[] GetValuesForSelectedId(int selectedPageId) { return new CBDefault[0]; }
            public CBDefault[] GetCBDefaultRole() { return new CBDefault[0]; }
            public string GetPreviousSelectedPageName(int selectedPageId) { return string.Empty; }

            public bool SaveTableRow(TableRow tableRow, string tableName, string criteriaColumn, string columnToBeUpdatedWithIdentity)
            {
                // Interlocked.Increment picks exactly one caller as the first save even when two
                // start at once. Only that caller blocks.
                if (Interlocked.Increment(ref saves) == 1)
                {
                    FirstSaveStarted.Set();
                    FirstSaveMayEnd.Wait();
                }
                lock (SavedCategories) { SavedCategories.Add(tableRow["CBE_CATEGORY"]); }
                return true;
            }
        }

        [Fact]
        public void DefaultsOpenedOnTwoPagesWhileTheFirstSaves_BothRowsAreSaved()
        {
            var service = new SlowSaveService();
            var messenger = new Messenger();
            var chart = new ChartDetails { PRID = 5 };

            // Building the controller is enough to start a save, as the wait on FirstSaveStarted
            // shows.
            new CBDefaultController(new CBDefaultViewModel(), "5.3", service, chart, messenger);
            Assert.True(service.FirstSaveStarted.Wait(5000));
            new CBDefaultController(new CBDefaultViewModel(), "4.5", service, chart, messenger);
            // The second controller gets half a second while the first save is still blocked. Then
            // the first save is released.
            Thread.Sleep(500);
            service.FirstSaveMayEnd.Set();

            // Polls for up to five seconds until both rows arrive. They must be categories 1 and
            // 2, in either order.
            Assert.True(SpinWait.SpinUntil(() => { lock (service.SavedCategories) { return service.SavedCategories.Count == 2; } }, 5000));
            Assert.Equal(new object[] { 1, 2 }, service.SavedCategories.OrderBy(c => c));
        }

        [Fact]
        public void UnregisteringFromRowMessages_KeepsTheRecipientsRegistrationForAllMessages()
        {
            // The recipient registers for object messages and for row dictionaries, then drops
            // only the dictionary registration. A later object message must still reach the list.
            var messenger = new Messenger();
            var received = new List<object>();
            messenger.Register<object>(this, received.Add, true);
            messenger.Register<Dictionary<string, TableRow>>(this, rows => { });

            messenger.Unregister<Dictionary<string, TableRow>>(this);
            messenger.Send<object>("title");
            Assert.Equal(new object[] { "title" }, received);
        }
    }
}
