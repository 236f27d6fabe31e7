/*
 * Saves and reads back form signatures, PDF form signatures and electronic signatures against the
 * shared LocalDatabase fixture. Form rows are filled on editable rows from ActivityLogService and
 * written through SaveTable, as the signature screens write them. The tests then check lookups,
 * form sequences, locking and deletion through the gateways. Each test takes a fresh chart number
 * from NewPrid so its rows stay apart from other tests.
 */
using pelsaZo.Application.Services;
using pelsaZo.Data.Gateways;
using pelsaZo.Data.Repositories;
using pelsaZo.Domain;
using System;
using System.Linq;
using Xunit;

namespace pelsaZo.Tests.Data
{
    /// <summary>
    /// Form signatures saved as the signature screens save them (ActivityLogService), PDF form
    /// signatures and electronic signatures, read back through their gateways.
    /// </summary>
    [Collection("LocalDatabase")]
    public class SignaturesTests
    {
        private readonly LocalDatabase db;
        private readonly ActivityLogGateway gateway;
        private readonly ActivityLogService service;

        public SignaturesTests(LocalDatabase db)
        {
            this.db = db;
            DataContext.Current = db.Context;
            gateway = new ActivityLogGateway(db.Database);
            // The service wraps the same gateway plus vital and lookup gateways and the connection
            // manager, all over the fixture's database.
            service = new ActivityLogService(gateway, new VitalService(new VitalGateway(db.Database)), new LookupGateway(db.Database), db.Manager);
        }

        [Fact]
        public void FormSignature_IsSavedWithItsFormAndDeletedWithIt()
        {
            db.Seed("INSERT INTO TB_PRFORMS_CUSTOM (ID, NAME) VALUES (5, 'Consent')");
            var prid = db.NewPrid();
            // An editable row for the chart; the test fills its keys before SaveTable writes it to
            // PR_FORMS_CUSTOM.
            var form = service.GetEditableForms(prid);
            form["PRID"] = prid;
            form["FORM_ID"] = 5m;
            // The next sequence for form 5 on this chart; once one signature is saved, the gateway
            // gives 2.
            form["SEQ"] = service.GetSignatureFormSequence(prid, 5);
            form["DT"] = new DateTime(2024, 5, 4, 10, 0, 0);
            Assert.True(service.SaveTable(form, "PR_FORMS_CUSTOM", "SQL_PR_FORMS_CUSTOM_ID", "SQL_PR_FORMS_CUSTOM_ID"));
            var signature = service.GetEditableSignature(prid);
            signature["PRID"] = prid;
            signature["FORM_ID"] = 5m;
            signature["SEQ"] = 1m;
            signature["SIGNATURE_ID"] = 1m;
            signature["DT"] = new DateTime(2024, 5, 4, 10, 5, 0);
            signature["LOCKFORM"] = 0;
            signature["SIGNATORY_NAME"] = "Ann Doe";
            signature["SIGNATURE"] = new byte[] { 1, 2, 3 };
            Assert.True(service.SaveTable(signature, "PR_FORMS_SIGNATURE", "SQL_PR_FORMS_SIGNATURE_ID", "SQL_PR_FORMS_SIGNATURE_ID"));

            // (GetNonPdfSignatures maps to a type over WPF ink, which Mono cannot load: read the row as the screen reloads it.)
            var saved = service.GetEditableSignature(prid);
            // Read back through the editable row, which holds the signatory, the signature bytes
            // and the generated key.
            Assert.Equal("Ann Doe", saved["SIGNATORY_NAME"]);
            Assert.Equal(new byte[] { 1, 2, 3 }, saved["SIGNATURE"]);
            Assert.NotNull(saved["SQL_PR_FORMS_SIGNATURE_ID"]);
            // The display is the form name with its sequence in parentheses, and the value is form
            // id and sequence joined by a comma: "Consent (1)" and "5,1".
            var lookup = gateway.GetSavedFormLookup(prid).Single();
            Assert.Equal("Consent (1)", lookup.Display);
            Assert.Equal("5,1", lookup.Value);
            Assert.Equal(2m, gateway.GetSignatureFormSequence(prid, 5));

            // After deletion, GetEditableSignature gives a blank row whose PRID is null.
            Assert.True(gateway.DeleteSignature(5, prid, 1));
            Assert.Null(service.GetEditableSignature(prid)["PRID"]);
            Assert.Empty(gateway.GetSavedFormLookup(prid));
        }

        [Fact]
        public void PdfSignature_IsEditedUntilLocked()
        {
            db.Seed("INSERT INTO TB_PRFORM_CUSTOM_PDF (ID, NAME) VALUES (9, 'Refusal')");
            var prid = db.NewPrid();
            // The test assigns the key itself: one past the current maximum.
            var id = gateway.GetMaxPdfFormId() + 1;
            var model = service.GetEditablePdfForms(prid);
            model["SQL_PR_FORMS_CUSTOM_PDF_ID"] = id;
            model["PRID"] = prid;
            model["FORM_ID"] = 9m;
            model["SEQ"] = gateway.GetPdfSignatureFormSequence(prid, 9);
            model["image"] = new byte[] { 7 };
            model["DT"] = new DateTime(2024, 5, 4, 11, 0, 0);
            model["LOCKFORM"] = 0;
            Assert.True(gateway.SavePdfSignature(model));

            Assert.Equal(new byte[] { 7 }, gateway.GetPdfSignature(prid, 9, 1).Signature);
            // While unlocked, the form is listed as edited and not as saved.
            Assert.Equal("Refusal (1)", gateway.GetEditedPdfFormLookup(prid).Single().Display);
            Assert.Empty(gateway.GetSavedPdfFormLookup(prid));
            // Locking with a new image moves the form to the saved list, disables it and replaces
            // the stored bytes.
            model["LOCKFORM"] = 1;
            model["image"] = new byte[] { 8 };
            Assert.True(gateway.UpdatePdfSignature(model));
            var locked = gateway.GetPdfSignature(prid, 9, 1);
            Assert.Equal(new byte[] { 8 }, locked.Signature);
            Assert.False(locked.IsEnabled);
            Assert.Equal("9,1", gateway.GetSavedPdfFormLookup(prid).Single().Value);
            Assert.Equal(id, gateway.GetPdfSignatureFormId(9, 1, prid));

            // After deletion, reading the same form, chart and sequence gives null.
            Assert.True(gateway.DeletePdfSignature(9, prid, 1));
            Assert.Null(gateway.GetPdfSignature(prid, 9, 1));
        }

        [Fact]
        public void ElectronicSignatures_AreListedWithTheSignersName()
        {
            db.Seed("INSERT INTO USERS (USER_ID, FNAME, LNAME) VALUES (31, 'Joe', 'Park')");
            var prid = db.NewPrid();
            var signatures = new ElectronicSignatureGateway(db.Database);
            // Each signature is built for a chart, form id and signer, then turned into a table
            // row to insert.
            signatures.InsertSignature(new ElectronicSignature(prid, 3, 31, new DateTime(2024, 5, 4, 12, 0, 0), signatures).ToTableRow());
            signatures.InsertSignature(new ElectronicSignature(prid, 4, 31, new DateTime(2024, 5, 4, 12, 30, 0), signatures).ToTableRow());

            var list = signatures.GetSignatures(prid);
            // Listed in insertion order, with the signer's first and last names joined from USERS.
            Assert.Equal(new[] { 3, 4 }, list.Select(s => s.FormId));
            Assert.Equal("Joe Park", list[0].FullName);
            // The latest time is the later of the two signatures; once all are deleted it is null.
            Assert.Equal(new DateTime(2024, 5, 4, 12, 30, 0), signatures.GetLatestSignature(prid));
            signatures.DeleteSignatures(prid);
            Assert.Empty(signatures.GetSignatures(prid));
            Assert.Null(signatures.GetLatestSignature(prid));
        }
    }
}
