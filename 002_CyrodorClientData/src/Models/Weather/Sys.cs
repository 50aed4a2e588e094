namespace Cyrodor.Client.Data.Models.Weather;

public class Sys
{
}
