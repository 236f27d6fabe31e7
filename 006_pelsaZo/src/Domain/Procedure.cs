/*
 * Plain record of one procedure on an activity-log entry: ids, a name and a display name, eight
 * numbered label/value pairs, attempts, success, response, crew and comments, then named values
 * for child birth, immobilization, intubation, ventilator and wound care. Every field value is a
 * string, so numbers are kept as text.
 */
using System;

namespace pelsaZo.Domain
{
    /// <summary>
    /// A procedure of one activity-log entry, with its labelled fields.
    /// </summary>
    public class Procedure
    {
        /// <summary>
        /// VitalsId is an int, while PRId and EventId are decimals.
        /// </summary>
        public int VitalsId { get; set; }
        public decimal PRId { get; set; }
        public decimal EventId { get; set; }
        public string Name { get; set; }
        public string DispName { get; set; }
        /// <summary>
        /// The pairs go by position: Field1Label goes with Field1Value, and so on up to Field8.
        /// There is no collection behind them, so a ninth field needs two new properties.
        /// </summary>
        public string Field1Label { get; set; }
        public string Field1Value { get; set; }
        public string Field2Label { get; set; }
        public string Field2Value { get; set; }
        public string Field3Label { get; set; }
        public string Field3Value { get; set; }
        public string Field4Label { get; set; }
        public string Field4Value { get; set; }
        public string Field5Label { get; set; }
        public string Field5Value { get; set; }
        public string Field6Label { get; set; }
        public string Field6Value { get; set; }
        public string Field7Label { get; set; }
        public string Field7Value { get; set; }
        public string Field8Label { get; set; }
        public string Field8Value { get; set; }
        /// <summary>
        /// AttemptsLabel and SuccessfulLabel stand beside Attempts and Successful in the way the
        /// numbered labels stand beside their values.
        /// </summary>
        public string AttemptsLabel { get; set; }
        public string Response { get; set; }
        public string Successful { get; set; }
        public string SuccessfulLabel { get; set; }
        public string Crew { get; set; }
        /// <summary>
        /// Seq is a non-nullable decimal, so it reads 0 until set.
        /// </summary>
        public decimal Seq { get; set; }
        public string Attempts { get; set; }
        public string Comments { get; set; }
        /// <summary>
        /// These named values are strings, like the numbered ones, but each has its own property
        /// instead of a numbered slot.
        /// </summary>
        public string ChildBirthAccelerationValue { get; set; }
        public string ChildBirthDTRValue { get; set; }
        public string ChildBirthDecelerationValue { get; set; }
        public string ChildBirthUCStrengthValue { get; set; }
        public string ChildBirthVariabilityValue { get; set; }
        public string ImmobilizationAssessmentValue { get; set; }
        public string ImmobilizationSiteValue { get; set; }
        public string IntubationCuffFillValue { get; set; }
        public string IntubationCuffQtyValue { get; set; }
        public string IntubationLaryngoscopicBladeValue { get; set; }
        public string IntubationLaryngoscopicGradeValue { get; set; }
        public string IntubationMallampatiValue { get; set; }
        public string IntubationSellickValue { get; set; }
        public string IntubationStyletUsedValue { get; set; }
        public string VentilatorFioValue { get; set; }
        public string VentilatorMVValue { get; set; }
        public string VentilatorPeepValue { get; set; }
        public string VentilatorPipValue { get; set; }
        public string VentilatorRateValue { get; set; }
        public string VentilatorTvValue { get; set; }
        public string WoundCareSiteValue { get; set; }
    }
}
