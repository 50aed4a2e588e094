using Cyrodor.Client.Data.ApiServices;
using Cyrodor.Domain.Models;
using Xunit;

namespace Cyrodor.Tests.Api;

[Collection(ServerCollection.Name)]
public class ApiLocationBasedConfigServiceTests
{
    readonly ServerFixture server;
    readonly ApiLocationBasedConfigService api = new();

    public ApiLocationBasedConfigServiceTests(ServerFixture server)
    {
        this.server = server;
        server.Reset();
    }

    [Fact]
    public async Task JobQuestions_ComeTopLevelWithFollowupsNested_AndValuesCarryTheVersionCode()
    {
        var questions = await api.GetMtaJobQuestionsByLocation(28);

        Assert.Equal(["Boolean", "Dropdown", "Number", "Time"], questions.Select(i => i.AnswerValueType));
        Assert.All(questions, i => Assert.Null(i.ParentQuestionId));
        var followup = Assert.Single(questions[0].FollowupQuestions);
        Assert.Equal((101, "No", "String"), (followup.ParentQuestionId, followup.QuestionCondition, followup.AnswerValueType));
        Assert.NotNull(questions[1].FollowupQuestions);
        Assert.Equal(40, (await api.GetLocationValues(28)).VersionCode);
    }

    [Fact]
    public async Task SubmitAnswers_AreStored()
    {
        await api.SubmitAnswers([new CyrodorJobAnswer { QuestionId = 101, EmployeeId = 2, CyrodorJobId = "job-1", Answer = "Yes" }]);

        Assert.Equal((101, 2, "job-1", "Yes"), server.State.JobAnswers.Select(i => (i.QuestionId, i.EmployeeId, i.CyrodorJobId, i.Answer)).Single());
    }
}
