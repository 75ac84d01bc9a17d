-- ConstClass(name, values): a read-only table; writing to it is an error.
function ConstClass(name, values)
    return setmetatable({}, {
        __index = values,
        __newindex = function(_, k)
            error('ConstClass ' .. name .. ' is read-only: ' .. tostring(k))
        end,
    })
end
