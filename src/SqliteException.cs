/*
 * Exception that only passes a caller-supplied message to Exception.
 */
using System;
using UnityEngine;

public class SqliteException : Exception
{
  public SqliteException( String message ):base(message)
  {
  }
}
