/*
 * Checks the rules of the checklist model and its screens: which answers open the defect photo
 * prompt, how paging moves and stops at either end, and how the app handles a question of an
 * unknown type or a template with no pages. The scripted tests drive a started app session through
 * text commands and read its rendered screen, while the paging test works on a bare
 * ChecklistModel. Two tests edit the seed data as JSON and write it to the session's server data
 * first, so that change must come before WithServer().Start().
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using DriverApp.Models;
using Xunit;

namespace DriverApp.Tests
{
    public class ChecklistRuleTests
    {
        [Fact]
        public void EachQuestionTypesPhotoRuleOpensPhotoMode()
        {
            using var lSession = new AppSession().WithServer().Start();
            lSession.ToLanding();
            lSession.Do("select {VEHICLE CHECK}");

            // Different choices on different questions open the photo prompt, and the prompt names
            // the question it is for; each prompt is cancelled so the next tap reaches the
            // checklist again.
            Assert.Contains("TAKE PICTURE OF DEFECT...", lSession.Do("tap {Warning triangle present+1}"));
            Assert.Contains("Warning triangle present", lSession.Screen);
            lSession.Do("tap {(CANCEL)}");
            Assert.Contains("TAKE PICTURE OF DEFECT...", lSession.Do("tap {Lights working+2}"));
            Assert.Contains("Lights working", lSession.Screen);
            lSession.Do("tap {(CANCEL)}", "tap {Off Side Front+1}");
            Assert.DoesNotContain("TAKE PICTURE", lSession.Screen);

            // Answers every first-page question with choices that open no prompt, so NEXT can
            // reach the fuel level question.
            lSession.Do("type {Current Mileage+1} 1", "tap {Near Side Front+1}", "tap {Warning triangle present+2}", "tap {Lights working+3}", "tap {(NEXT)}");
            // The wait lets the level rule run on the typed value: 50 opens no prompt while 10
            // does, so the prompt follows the value rather than entry to the page.
            lSession.Do("type {Fuel level+1} 50", "wait 0.5");
            Assert.DoesNotContain("TAKE PICTURE", lSession.Screen);
            lSession.Do("type {Fuel level+1} 10", "wait 0.5");
            Assert.Contains("TAKE PICTURE OF DEFECT...", lSession.Screen);
            Assert.Contains("Fuel level", lSession.Screen);
        }

        [Fact]
        public void PagesMoveForwardAndBackUntilTheLast()
        {
            // Three empty pages give indexes 0 to 2. NextPage and PreviousPage return false
            // instead of moving past either end, and IsLastPage is true only at index 2.
            var lCheck = new ChecklistModel { Template = new VCTemplate { Pages = Enumerable.Range(0, 3).Select(_ => new VCPage()).ToList() } };
            lCheck.StartCheck();

            Assert.False(lCheck.IsLastPage);
            Assert.True(lCheck.NextPage());
            Assert.True(lCheck.NextPage());
            Assert.True(lCheck.IsLastPage);
            Assert.False(lCheck.NextPage());
            Assert.True(lCheck.PreviousPage());
            Assert.Equal(2, lCheck.PageIndex);
            Assert.True(lCheck.PreviousPage());
            Assert.True(lCheck.PreviousPage());
            Assert.False(lCheck.PreviousPage());
        }

        [Fact]
        public void BackOnALaterPageGoesAPageBack()
        {
            using var lSession = new AppSession().WithServer().Start();
            lSession.ToLanding();
            lSession.Do("select {ACCIDENT REPORT FORM}", "tap {(NEXT)}");
            Assert.Contains("OTHER DRIVERS/VEHICLE INFORMATION", lSession.Screen);

            // BACK from the second page moves the active checklist back to index 0 instead of
            // leaving the form.
            lSession.Do("tap {(BACK)}");
            Assert.Contains("ACCIDENT DETAILS", lSession.Screen);
            Assert.Equal(0, App.Api.ActiveChecklist.PageIndex);
        }

        [Fact]
        public void AQuestionOfNoKnownTypeShowsNoControl()
        {
            using var lSession = new AppSession();
            var lState = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "seed.json")));
            // Appends a question with QuestionType 11 to the third section of the first page. The
            // test expects it to render nothing while its neighbour still renders.
            lState["Templates"][0]["Body"]["Pages"][0]["Sections"][2]["Questions"].AsArray().Add(new JsonObject { ["ID"] = 12, ["QuestionType"] = 11, ["Name"] = "Ride comfort" });
            File.WriteAllText(lSession.ServerData, lState.ToJsonString());
            lSession.WithServer().Start().ToLanding();

            lSession.Do("select {VEHICLE CHECK}");

            Assert.Contains("Lights working\n", lSession.Screen);
            Assert.DoesNotContain("Ride comfort", lSession.Screen);
        }

        [Fact]
        public void ATemplateWithNoPagesIsReported()
        {
            using var lSession = new AppSession();
            var lState = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "seed.json")));
            // An empty Pages array makes selecting the check report a toast instead of opening a
            // form.
            lState["Templates"][0]["Body"]["Pages"] = new JsonArray();
            File.WriteAllText(lSession.ServerData, lState.ToJsonString());
            lSession.WithServer().Start().ToLanding();

            lSession.Do("select {VEHICLE CHECK}");

            Assert.Contains("toast: Retrieved checklist (VEHICLE CHECK) has no questions configured", lSession.Screen);
        }
    }
}
