/*
 * Stores coin credits in a SQLite table. Each call opens its own connection, creates the table if
 * it is missing, and closes the connection on leaving its using block. InsertCreditHistory is a
 * coroutine that does its whole write on the first MoveNext and then yields once.
 * ReadCreditHistory returns every row in ID order, wrapped for JSON. Amounts and times are kept as
 * text, and each new row starts with Synced 0.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Microsoft.Data.Sqlite;
using UnityEngine;

/// <summary>
/// The local credit history, in a SQLite file under Application.persistentDataPath.
/// </summary>
public static class DBOperations
{
    static SqliteConnection Open()
    {
        var connection = new SqliteConnection("Data Source=" + Path.Combine(Application.persistentDataPath, "Game.db"));
        connection.Open();
        var command = connection.CreateCommand();
        // IF NOT EXISTS lets every open work the same on a new file and on one that already has
        // rows.
        command.CommandText = "CREATE TABLE IF NOT EXISTS CreditHistory (ID INTEGER PRIMARY KEY AUTOINCREMENT, DeviceID TEXT, Amount TEXT, Created TEXT, Synced INTEGER, CreditType TEXT, EmailID TEXT)";
        command.ExecuteNonQuery();
        return connection;
    }

    public static IEnumerator InsertCreditHistory(int amount, GameConstants.CreditTypes type, string emailID)
    {
        using (var connection = Open())
        {
            var command = connection.CreateCommand();
            // Values go in as parameters, so quotes in an email need no escaping. Synced is
            // written as a literal 0.
            command.CommandText = "INSERT INTO CreditHistory (DeviceID, Amount, Created, Synced, CreditType, EmailID) VALUES ($device, $amount, $created, 0, $type, $email)";
            command.Parameters.AddWithValue("$device", SystemInfo.deviceUniqueIdentifier);
            command.Parameters.AddWithValue("$amount", amount.ToString());
            // Local time at second precision, stored as text, for example "2024-01-31 13:05:09"
            // for such a moment.
            command.Parameters.AddWithValue("$created", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
            command.Parameters.AddWithValue("$type", type.ToString());
            command.Parameters.AddWithValue("$email", emailID);
            command.ExecuteNonQuery();
        }
        // The row is already written before this yield, so one MoveNext is enough for the insert.
        yield return null;
    }

    public static CreditHistoryCollection ReadCreditHistory()
    {
        var credits = new List<CreditHistory>();
        using (var connection = Open())
        {
            var command = connection.CreateCommand();
            // Ordering by the autoincrement ID returns rows in insert order.
            command.CommandText = "SELECT ID, DeviceID, Amount, Created, Synced, CreditType, EmailID FROM CreditHistory ORDER BY ID";
            using (var reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    // Columns are read by position, so they must match the order of the SELECT
                    // list.
                    credits.Add(new CreditHistory { ID = reader.GetInt32(0), DeviceID = reader.GetString(1), Amount = reader.GetString(2), Created = reader.GetString(3), Synced = reader.GetInt32(4), CreditType = reader.GetString(5), EmailID = reader.GetString(6) });
                }
            }
        }
        return new CreditHistoryCollection { credits = credits.ToArray() };
    }
}
