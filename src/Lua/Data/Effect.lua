-- Effect ids -> effect prefab paths.
return {
    [1303] = 'Effect/hit',
}
