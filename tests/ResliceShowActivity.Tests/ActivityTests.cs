/*
 * Uses xUnit to check the plug-in the way the host reaches it, through DllMain's creator. The
 * first test checks that ResliceShowActivity is listed and built with its names and its single
 * Step_OpenImage step, and that an unknown class name gives null. The second checks that running
 * the steps returns 0 and leaves the activity suspended.
 */
using NovelGeneralCreatorNS;
using NovelGeneralFactoryNS;
using Xunit;

namespace ResliceShowActivity.Tests
{
    public class ActivityTests
    {
        private static INovelGeneralCreator Creator()
        {
            return new DllMain().CreateGFCreator();
        }

        [Fact]
        public void CreatorListsAndCreatesTheActivity()
        {
            INovelGeneralCreator creator = Creator();
            Assert.Contains("ResliceShowActivity", creator.GFClassList);

            ResliceShowActivity activity = Assert.IsType<ResliceShowActivity>(creator.CreateObject("ResliceShowActivity"));
            Assert.Equal("ResliceShowActivity", activity.ActivityName);
            Assert.Equal("ResliceShowActivity", activity.ActivityDisplayName);
            Assert.Equal("Step_OpenImage", Assert.Single(activity.ProcessingSteps).Name);

            // An unknown class name gives null rather than throwing.
            Assert.Null(creator.CreateObject("OtherActivity"));
        }

        [Fact]
        public void RunningTheStepsSuspendsTheActivity()
        {
            ResliceShowActivity activity = (ResliceShowActivity)Creator().CreateObject("ResliceShowActivity");
            Assert.False(activity.IsSuspended);

            // A result of 0 with IsSuspended now true shows that the run ended without an error
            // code and left the activity suspended.
            Assert.Equal(0, activity.RunProcessingSteps());
            Assert.True(activity.IsSuspended);
        }
    }
}
