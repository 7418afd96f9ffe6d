using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using Community.Server;
using Microsoft.Data.Sqlite;
using Xunit;

namespace Community.Tests
{
    /// <summary>The backend stand-in's own rules that the login and sign-up jobs rest on.</summary>
    public class ServerTests : IDisposable
    {
        readonly BackendServer server = BackendServer.Start(Path.Combine(Path.GetTempPath(), "community-test-" + Guid.NewGuid().ToString("N")));
        readonly HttpClient http = new HttpClient();

        string Post(string path, params (string, string)[] form)
        {
            var content = new FormUrlEncodedContent(Array.ConvertAll(form, f => new KeyValuePair<string, string>(f.Item1, f.Item2)));
            return http.PostAsync(server.Url + path, content).Result.Content.ReadAsStringAsync().Result;
        }

        string Get(string path) => http.GetStringAsync(server.Url + path).Result;

        string Db(string sql)
        {
            using var con = new SqliteConnection("Data Source=" + server.DatabasePath);
            con.Open();
            using var cmd = con.CreateCommand();
            cmd.CommandText = sql;
            return cmd.ExecuteScalar()?.ToString() ?? "";
        }

        [Fact]
        public void Login_OTP_is_generated_and_kept_in_the_outbox()
        {
            var otp = Post("Login/SendOTP", ("mobileno", "9800000001"), ("countrycode", "91"));
            Assert.Matches("^[0-9]{4}$", otp);
            Assert.Equal(otp, Db("select code from outbox where kind = 'OTP' and mobileno = '9800000001'"));
        }

        [Fact]
        public void SMS_token_verifies_only_once_the_SMS_centre_has_it()
        {
            Assert.Equal("false", Post("Token/VerifyTokenV3", ("tokenkey", "TOKEN1"), ("reqmobileno", "+919800000001")));
            Db("insert into smsinbox (mobileno, txtmessage) values ('+919800000001', 'community:TOKEN1')");
            Assert.Equal("true", Post("Token/VerifyTokenV3", ("tokenkey", "TOKEN1"), ("reqmobileno", "+919800000001")));
        }

        [Fact]
        public void Unknown_mobile_has_no_person_and_gets_no_OTP()
        {
            Assert.Equal("[]", Post("Login/CheckExistingLogin", ("mobileno", "9811111111"), ("countrycode", "91")));
            Assert.Equal("", Post("Login/SendOTP", ("mobileno", "9811111111"), ("countrycode", "91")));
            Assert.Contains("\"personid\":1", Post("Login/CheckExistingLogin", ("mobileno", "9800000001"), ("countrycode", "91")));
        }

        [Fact]
        public void Registered_mobile_is_a_duplicate_for_sign_up()
        {
            Assert.Contains("msg", Get("sql?query=checkduplicatemobile '9800000001'"));
            Assert.Equal("[]", Get("sql?query=checkduplicatemobile '9811111111'"));
            Assert.Contains("ERROR", Post("signup", ("signupid", "0"), ("communityid", "1"), ("fname", "A"), ("mobileno", "9800000001"), ("percityid", "2")));
            Assert.Contains("\"signupid\":1", Post("signup", ("signupid", "0"), ("communityid", "1"), ("fname", "A"), ("mobileno", "9811111111"), ("percityid", "2")));
        }

        [Fact]
        public void Blocked_family_logs_in_to_an_empty_reply()
        {
            Assert.Equal("", Get("login/login_v2?id=4"));
            Assert.Contains("\"menuids\":\"01,02,", Get("login/login_v2?id=1"));
        }

        [Fact]
        public void Event_servings_at_the_door_stop_at_the_family_booking()
        {
            Assert.Equal("SUCCESS", Post("events/AddEventPerson_V2", ("personid", "2"), ("eventid", "1"), ("noofperson", "2")));
            Assert.DoesNotContain("SUCCESS", Post("events/AddEventPerson_V2", ("personid", "1"), ("eventid", "1"), ("noofperson", "1")));
            Assert.Equal("", Post("events/GetEventPerson", ("personid", "1"), ("eventid", "1")));
        }

        [Fact]
        public void Payment_callback_is_kept_and_marks_nothing_paid()
        {
            Post("Events/RegisterMatrimonialMember", ("fairid", "1"), ("personid", "3"), ("registerby", "3"), ("height", "170"), ("weight", "65"));
            Post("paytm/MatrimonialCallBack?orderid=P0003-1&paidby=3", ("STATUS", "TXN_SUCCESS"), ("TXNAMOUNT", "500"));
            Assert.Equal("P0003-1", Db("select orderid from paymentcallback"));
            Assert.Equal("", Db("select paiddate from fairmember where fairid = 1 and personid = 3"));
        }

        public void Dispose()
        {
            http.Dispose();
            server.Dispose();
        }
    }
}
