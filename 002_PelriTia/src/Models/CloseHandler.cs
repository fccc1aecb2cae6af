/*
 * Async callback handed a result; the in modifier lets broader-typed handlers be assigned.
 */
namespace PelriTia.Models;

public delegate Task CloseHandler<in T>(T result);
